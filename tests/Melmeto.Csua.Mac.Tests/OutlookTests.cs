/*
 * Checks the Outlook profile code against the sample HOME. It covers a signature and its picture
 * written and then read back, two update passes where the second drops the Reply template, an
 * account file saved twice, and the checksum. Count reads one number from the profile's
 * Outlook.sqlite so that the tests can check the signature rows and their owned blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Outlook;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Melmeto.Csua.Mac.Tests;

[Collection("Home")]
public class OutlookTests
{
    private static async Task<OutlookProfile> LoadProfileAsync(ServiceProvider services)
        => Assert.Single(await services.GetRequiredService<IOutlookProfileLoader>().LoadOutlookProfilesAsync(CancellationToken.None));

    private static long Count(string home, string sql)
    {
        using var connection = new SqliteConnection($"Data Source={Path.Combine(TestSupport.OutlookProfilePath(home), "Data", "Outlook.sqlite")}");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        // SQLite returns COUNT(*) as a 64-bit integer, which is why the cast is to long.
        return (long)command.ExecuteScalar()!;
    }

    [Fact]
    public async Task WrittenSignature_IsFoundAgainWithItsPicture()
    {
        TestSupport.CreateSampleHome();
        using var services = TestSupport.CreateServices();
        var profile = await LoadProfileAsync(services);
        // The picture gets a new block id, which the read must return unchanged.
        var picture = new OutlookAttachment(profile, Guid.NewGuid(), new byte[] { 1, 2, 3 }, "image/png", "logo.png", "logo.png");
        var signature = new OutlookSignature(profile, "Signatures/0/TEST.olk15Signature", 42, "Corporate", "<p>Hi</p>", new[] { picture },
            new SignatureMetadata(TestSupport.CorporateId, "alice@example.com"));

        // The attachment is written first, then the signature that lists it.
        await services.GetRequiredService<IOutlookSignatureAttachmentWriter>().WriteAttachmentAsync(picture, CancellationToken.None);
        await services.GetRequiredService<IOutlookSignatureFileWriter>().WriteSignatureAsync(signature, CancellationToken.None);
        var reader = services.GetRequiredService<IOutlookSignatureFileReader>();
        // The address is looked up in capitals and still found, so the match ignores the case of
        // the address.
        var found = await reader.FindSignatureAsync(profile, new MailAddress("ALICE@example.com"), TestSupport.CorporateId, CancellationToken.None);

        Assert.Equal((42, "Corporate", "<p>Hi</p>"), (found!.RecordId, found.Name, found.Html));
        var foundPicture = Assert.Single(found.Attachments);
        Assert.Equal((picture.BlockId, "image/png", "logo.png"), (foundPicture.BlockId, foundPicture.ContentType, foundPicture.ContentId));
        Assert.Equal(new byte[] { 1, 2, 3 }, foundPicture.Content);
        // Bob has no signature with this template id, so the reader returns null.
        Assert.Null(await reader.FindSignatureAsync(profile, new MailAddress("bob@example.com"), TestSupport.CorporateId, CancellationToken.None));
        // The full list counts the sample's own signature and the written one; with melmetoOnly
        // set, only the written one stays.
        Assert.Equal(2, reader.ListSignaturePaths(profile, melmetoOnly: false).Count);
        Assert.Single(reader.ListSignaturePaths(profile, melmetoOnly: true));
    }

    [Fact]
    public async Task SecondPass_RemovesTheSignatureNoLongerSent_WithItsPictureAndRows_AndKeepsTheRest()
    {
        var home = TestSupport.CreateSampleHome();
        var downloader = new FakeDownloader();
        // The downloader is a single registered instance, so switching its WithReply between
        // passes changes what the second pass receives.
        using var services = TestSupport.CreateServices(s => s.AddSingleton<Download.ISignatureDownloader>(downloader));
        var updater = services.GetRequiredService<ISignatureUpdater>();
        var signatures = Path.Combine(TestSupport.OutlookProfilePath(home), "Data", "Signatures");
        var pictures = Path.Combine(TestSupport.OutlookProfilePath(home), "Data", "Signature Attachments");

        await updater.UpdateSignaturesAsync(CancellationToken.None);
        var firstPass = Directory.GetFiles(signatures, "*", SearchOption.AllDirectories).Order().ToList();
        downloader.WithReply = false;
        await updater.UpdateSignaturesAsync(CancellationToken.None);
        var secondPass = Directory.GetFiles(signatures, "*", SearchOption.AllDirectories).Order().ToList();

        // Signature and metadata files of 3 addresses x 2 templates, and the user's own signature.
        Assert.Equal(13, firstPass.Count);
        // Seven files remain: the signature and metadata files of the three Corporate signatures,
        // plus the user's own.
        Assert.Equal(7, secondPass.Count);
        Assert.Subset(firstPass.ToHashSet(), secondPass.ToHashSet());
        // One picture remains for each of the three Corporate signatures; the Reply template has
        // none.
        Assert.Equal(3, Directory.GetFiles(pictures, "*", SearchOption.AllDirectories).Length);
        // Four rows remain: the three Corporate signatures and the user's own.
        Assert.Equal(4, Count(home, "SELECT COUNT(*) FROM Signatures"));
        // Three owned blocks still join a block row, one for each remaining picture.
        Assert.Equal(3, Count(home, "SELECT COUNT(*) FROM Blocks JOIN Signatures_OwnedBlocks USING (BlockID)"));
    }

    [Fact]
    public async Task AccountFile_KeepsItsPropertiesAndTakesTheDefaults()
    {
        TestSupport.CreateSampleHome();
        using var services = TestSupport.CreateServices();
        var profile = await LoadProfileAsync(services);
        var path = Path.Combine(profile.DataPath, profile.Accounts.First().RelativePath);

        // The first save sets the two defaults to 7 and 8.
        var accountFile = new OutlookMailAccountFile(path, new Time()) { DefaultNew = 7, DefaultReply = 8 };
        accountFile.Save();
        // A second instance over the same file clears only DefaultReply, so the DefaultNew of 7
        // has to come from the file read back.
        new OutlookMailAccountFile(path, new Time()) { DefaultReply = null }.Save();

        await using var stream = File.OpenRead(path);
        // The properties start after a fixed-length header.
        stream.Seek(FileUtils.HeaderLength, SeekOrigin.Begin);
        var properties = FileUtils.ReadProperties(stream);
        Assert.Equal(7, BitConverter.ToInt32(properties[Tag.DefaultNew]));
        Assert.False(properties.ContainsKey(Tag.DefaultReply));
        // The account's name survives both saves, stored as UTF-16 text.
        Assert.Equal("Alice", Encoding.Unicode.GetString(properties[Tag.Name]));
        Assert.Equal(3, BitConverter.ToInt64(properties[Tag.Version]));
    }

    [Fact]
    public void Crc_IsCrc32OfTheValue()
    {
        // 0xCBF43926 is the usual CRC-32 check value for the nine ASCII digits, and an empty input
        // gives zero; both are compared in BitConverter's byte order.
        Assert.Equal(BitConverter.GetBytes(0xCBF43926u), OutlookCrc.Calculate(Encoding.ASCII.GetBytes("123456789")));
        Assert.Equal(BitConverter.GetBytes(0u), OutlookCrc.Calculate(Array.Empty<byte>()));
    }
}
