/*
 * Backs up existing signatures for both mail clients by running the Outlook backup and then the
 * Mac Mail backup.
 */
namespace Melmeto.Csua.Mac.Backup
{
    using Configuration;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;

    internal sealed class SignatureBackup : ISignatureBackup
    {
        private readonly ISignatureBackupMacMail _backupMacMailSignatures;
        private readonly ISignatureBackupOutlook _backupOutlookSignatures;
        private readonly ClientOptions _clientOptions;

        public SignatureBackup(ClientOptions clientOptions, ISignatureBackupOutlook backupOutlook, ISignatureBackupMacMail backupMacMail)
        {
            _clientOptions = clientOptions;
            _backupOutlookSignatures = backupOutlook;
            _backupMacMailSignatures = backupMacMail;
        }

        /// <summary>
        /// Outlook rethrows a failure from any profile, so when it fails the Mac Mail backup does
        /// not run.
        /// </summary>
        public void BackupSignatures()
        {
            _backupOutlookSignatures.BackupSignatures();
            _backupMacMailSignatures.BackupSignatures();
        }
    }
}
