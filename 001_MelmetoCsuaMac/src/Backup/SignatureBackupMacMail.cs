namespace Melmeto.Csua.Mac.Backup
{
    using System.IO;
    using System.IO.Compression;
    using Configuration;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using MacMail;

    internal sealed class SignatureBackupMacMail : ISignatureBackupMacMail
    {
        private readonly ILogger<SignatureBackupMacMail> _logging;
        private readonly IMacMailPaths _macMailPaths;

        public SignatureBackupMacMail(IMacMailPaths macMailPaths, ILogger<SignatureBackupMacMail> logging)
        {
            _macMailPaths = macMailPaths;
            _logging = logging;
        }

        public void BackupSignatures()
        {
            // Each Apple Mail signature directory is visited in the order the paths provider
            // returns them, with no archive passed.
            foreach (var signaturePath in _macMailPaths.GetSignaturePaths())
            {
                AddDirectoryToArchive(signaturePath, null);
            }
        }

        private static void AddDirectoryToArchive(string path, ZipArchive archive)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
        }
    }
}
