namespace Melmeto.Csua.Mac.Backup
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using Configuration;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using Outlook;

    internal sealed class SignatureBackupOutlook : ISignatureBackupOutlook
    {
        private readonly ILogger<SignatureBackupOutlook> _logging;
        private readonly IOutlookPaths _outlookPaths;

        public SignatureBackupOutlook(IOutlookPaths outlookPaths, ILogger<SignatureBackupOutlook> logging)
        {
            _outlookPaths = outlookPaths;
            _logging = logging;
        }

        public void BackupSignatures()
        {
            foreach (var profilePath in _outlookPaths.GetProfilePaths())
            {
                BackupSignaturesInProfile(profilePath);
            }
        }

        private void BackupSignaturesInProfile(string profilePath)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(profilePath);
            // Backups go into a folder inside each profile, one zip per run named by local time,
            // such as 20240102-030405.zip. Two runs within the same second produce the same name,
            // and ZipFile.Open in Create mode fails on that second run.
            string backupPath = Path.Combine(directoryInfo.FullName, "Csua-Backup");
            DateTime backupStartTime = DateTime.Now;
            string fileName = $"{backupStartTime:yyyyMMdd-HHmmss}.zip";
            string backupUri = Path.Combine(backupPath, fileName);

            // The folder must exist before the zip is opened for writing.
            Directory.CreateDirectory(backupPath);
            using ZipArchive zip = ZipFile.Open(backupUri, ZipArchiveMode.Create);
            AddDirectoryToArchive(profilePath, zip);
        }

        private static void AddDirectoryToArchive(string path, ZipArchive archive)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            // Files are looked up with a pattern that includes a subfolder prefix, and every
            // subdirectory is then searched recursively.
            FileInfo[] files = directoryInfo.GetFiles("Signatures/*");

            foreach (var file in files)
            {
                // Each entry is named by its full file path, so restoring depends on absolute
                // paths.
                archive.CreateEntryFromFile(file.FullName, file.FullName, CompressionLevel.Optimal);
            }

            DirectoryInfo[] subfolders = directoryInfo.GetDirectories();

            foreach (DirectoryInfo subfolder in subfolders)
            {
                AddDirectoryToArchive(subfolder.FullName, archive);
            }
        }
    }
}
