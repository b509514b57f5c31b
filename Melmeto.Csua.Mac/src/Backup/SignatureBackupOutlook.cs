/*
 * Saves a timestamped zip of each Outlook profile's signature files inside that profile. The
 * profiles come from IOutlookPaths, and each is archived into its own Csua-Backup folder. The
 * recursion walks the whole profile tree and collects only files that sit in a Signatures folder
 * or in a folder directly below one.
 */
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
            // The first profile that fails is logged and its exception is rethrown, so later
            // profiles are not backed up.
            foreach (var profilePath in _outlookPaths.GetProfilePaths())
            {
                try
                {
                    BackupSignaturesInProfile(profilePath);
                }
                catch (Exception e)
                {
                    _logging.LogError(e, Properties.Resources.BackupSignaturesFailedOutlook, profilePath);
                    throw;
                }
            }
        }

        private void BackupSignaturesInProfile(string profilePath)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(profilePath);
            // The backup folder sits inside the profile, so later runs walk it too. It adds
            // nothing because it is not named Signatures.
            string backupPath = Path.Combine(directoryInfo.FullName, "Csua-Backup");
            DateTime backupStartTime = DateTime.Now;
            // Local time to the second, for example 20240105-093012.zip. Two runs in the same
            // second would produce the same file name.
            string fileName = $"{backupStartTime:yyyyMMdd-HHmmss}.zip";
            string backupFile = Path.Combine(backupPath, fileName);

            Directory.CreateDirectory(backupPath);
            using (ZipArchive zip = ZipFile.Open(backupFile, ZipArchiveMode.Create))
            {
                AddDirectoryToArchive(profilePath, zip);
            }

            _logging.LogInformation(Properties.Resources.SignaturesBackup, backupFile);
        }

        private static void AddDirectoryToArchive(string path, ZipArchive archive)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            // Every subdirectory is searched recursively; files are taken from a Signatures folder
            // and from the numbered folders directly inside it.
            FileInfo[] files = directoryInfo.Name == "Signatures" || directoryInfo.Parent?.Name == "Signatures"
                ? directoryInfo.GetFiles()
                : Array.Empty<FileInfo>();

            foreach (var file in files)
            {
                // The full path is used as the entry name, so the archive records where each file
                // came from.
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
