/*
 * Zips each Apple Mail signature directory into an archive named by the local time, one archive
 * per directory per run, and logs the archive path. A failure on any directory is logged with that
 * directory's path and rethrown, so the directories after it are not backed up in that call.
 */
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
            // returns them, and zipped into a Csua-Backup folder beside it.
            foreach (var signaturePath in _macMailPaths.GetSignaturePaths())
            {
                try
                {
                    // GetFullPath and the trimmed trailing slash make GetDirectoryName return the
                    // parent: /a/Signatures/ becomes /a/Signatures, whose parent /a gives the
                    // backup folder /a/Csua-Backup.
                    var backupPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(signaturePath).TrimEnd('/')), "Csua-Backup");
                    var backupFile = Path.Combine(backupPath, $"{System.DateTime.Now:yyyyMMdd-HHmmss}.zip");

                    Directory.CreateDirectory(backupPath);
                    using (ZipArchive zip = ZipFile.Open(backupFile, ZipArchiveMode.Create))
                    {
                        AddDirectoryToArchive(signaturePath, zip);
                    }

                    _logging.LogInformation(Properties.Resources.SignaturesBackup, backupFile);
                }
                catch (System.Exception e)
                {
                    _logging.LogError(e, Properties.Resources.BackupSignaturesFailedMacMail, signaturePath);
                    throw;
                }
            }
        }

        private static void AddDirectoryToArchive(string path, ZipArchive archive)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            // Files at every depth are archived, each with its full path as the entry name.
            foreach (var file in directoryInfo.GetFiles("*", SearchOption.AllDirectories))
            {
                archive.CreateEntryFromFile(file.FullName, file.FullName, CompressionLevel.Optimal);
            }
        }
    }
}
