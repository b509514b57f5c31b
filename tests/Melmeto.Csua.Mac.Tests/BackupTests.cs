/*
 * Checks that a backup of a sample home folder writes one zip into a Csua-Backup folder for the
 * Outlook profile's signatures and one for Mail's signatures. It also checks that each zip's
 * entries match the files of the folder it copies.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Melmeto.Csua.Mac.Backup;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Melmeto.Csua.Mac.Tests;

[Collection("Home")]
public class BackupTests
{
    [Fact]
    public void Backup_ZipsEachProfilesSignaturesAndMailsSignatures()
    {
        var home = TestSupport.CreateSampleHome();
        var profileSignatures = Path.Combine(TestSupport.OutlookProfilePath(home), "Data", "Signatures");
        using var services = TestSupport.CreateServices();

        services.GetRequiredService<ISignatureBackup>().BackupSignatures();

        // Each pair is a backup folder and the signatures folder it should hold. The Mail backup
        // folder is a sibling of Mail's signatures folder, named Csua-Backup.
        foreach (var (backups, signatures) in new[]
                 {
                     (Path.Combine(TestSupport.OutlookProfilePath(home), "Csua-Backup"), profileSignatures),
                     (Path.Combine(Path.GetDirectoryName(TestSupport.MailSignaturesPath(home))!, "Csua-Backup"), TestSupport.MailSignaturesPath(home)),
                 })
        {
            // There must be exactly one zip in each backup folder. Its entry names must match, in
            // sorted order, the file paths that Directory.GetFiles returns for the signatures
            // folder.
            using var zip = ZipFile.OpenRead(Assert.Single(Directory.GetFiles(backups, "*.zip")));
            Assert.Equal(Directory.GetFiles(signatures, "*", SearchOption.AllDirectories).Order(),
                zip.Entries.Select(entry => entry.FullName).Order());
        }
    }
}
