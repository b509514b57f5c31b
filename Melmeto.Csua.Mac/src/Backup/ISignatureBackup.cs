namespace Melmeto.Csua.Mac.Backup
{
    /// <summary>
    /// Backs up existing signatures, which lets later writes be undone.
    /// </summary>
    internal interface ISignatureBackup
    {
        void BackupSignatures();
    }

    /// <summary>
    /// Backs up the signatures of every Outlook profile.
    /// </summary>
    internal interface ISignatureBackupOutlook : ISignatureBackup
    {
    }

    /// <summary>
    /// Backs up the Apple Mail signature folders.
    /// </summary>
    internal interface ISignatureBackupMacMail : ISignatureBackup
    {
    }
}
