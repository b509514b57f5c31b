/*
 * Drives the Mail side through a fake download against a sample HOME and checks the results: the
 * written signature files, the signature list, the preferences, the accounts map and the account
 * loader. PassAsync plays one update pass. The same account list goes from the loader through the
 * download to the signature writer and then the settings writer, since each step reads what the
 * step before stored on those account objects. The second-pass test runs two passes to see that
 * signatures are replaced in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Claunia.PropertyList;
using Melmeto.Csua.Mac.MacMail;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using Xunit;

namespace Melmeto.Csua.Mac.Tests;

[Collection("Home")]
public class MacMailTests
{
    /// <summary>
    /// Loads the Mail accounts, marks them downloaded and writes their signatures and settings.
    /// </summary>
    private static async Task PassAsync(ServiceProvider services, bool withReply = true)
    {
        var accounts = services.GetRequiredService<IMacMailAccountLoader>().GetAccounts();
        // The fake is used here instead of the registered downloader; it marks each address
        // Downloaded and attaches a response, with or without the Reply signature.
        await new FakeDownloader { WithReply = withReply }.DownloadSignaturesAsync(accounts.Select(account => account.EmailAddress).ToList(),
            CancellationToken.None);
        await services.GetRequiredService<IMacMailSignatureWriter>().WriteSignaturesAsync(accounts, CancellationToken.None);
        await services.GetRequiredService<IMacMailSettingsWriter>().WriteSettingsAsync(accounts, CancellationToken.None);
    }

    [Fact]
    public async Task Pass_WritesSignaturesWithResizedPictures_ListsThemAndSelectsTheDefault()
    {
        var home = TestSupport.CreateSampleHome();
        using var services = TestSupport.CreateServices();

        await PassAsync(services);

        var files = Directory.GetFiles(TestSupport.MailSignaturesPath(home), "*.mimef");
        // Six files come from three accounts (alice, bob and carol) times two templates (Corporate
        // and Reply).
        Assert.Equal(6, files.Length);
        // The written files carry the address and the template id as headers, which is how alice's
        // Corporate file is picked out.
        var corporatePath = files.Single(file => MimeMessage.Load(file).Headers["X-Melmeto-Address"] == "alice@example.com"
                                                 && MimeMessage.Load(file).Headers["X-Melmeto-Template-Id"] == TestSupport.CorporateId.ToString());
        var corporate = MimeMessage.Load(corporatePath);
        Assert.Contains("<OBJECT", corporate.HtmlBody);
        Assert.Contains("alice@example.com", corporate.TextBody);
        using var picture = new MemoryStream();
        corporate.BodyParts.OfType<MimePart>().Single(part => part.ContentId == "logo.png").Content.DecodeTo(picture);
        // The PNG header gives the size: the 240x80 logo shown at width 120.
        Assert.Equal((120, 40), (BitConverter.ToInt32(picture.ToArray()[16..20].Reverse().ToArray()), BitConverter.ToInt32(picture.ToArray()[20..24].Reverse().ToArray())));

        var allSignatures = File.ReadAllText(Path.Combine(TestSupport.MailSignaturesPath(home), "AllSignatures.plist"));
        Assert.All(files, file => Assert.Contains(Path.GetFileNameWithoutExtension(file), allSignatures));
        var preferences = services.GetRequiredService<PropertyList.IPListEditor>()
            .Read(services.GetRequiredService<IMacMailPaths>().GetPreferencesPlistFile()).Document.ToString();
        // The preferences gain a true flag and name alice's Corporate file as her default.
        Assert.Contains("<true />", preferences);
        Assert.Contains($"<string>{Path.GetFileNameWithoutExtension(corporatePath)}</string>", preferences);
    }

    [Fact]
    public async Task SecondPass_ReplacesTheAgentsSignatures_KeepingTheirIdsAndTheUsersOwn()
    {
        var home = TestSupport.CreateSampleHome();
        using var services = TestSupport.CreateServices();
        var directory = TestSupport.MailSignaturesPath(home);
        var alice = services.GetRequiredService<IMacMailAccountLoader>().GetAccounts().First().Id;
        // Before any pass, the accounts map gives alice's account id an empty dict, so the passes
        // must fill her entry into a map that already exists.
        File.WriteAllText(Path.Combine(directory, "AccountsMap.plist"), "<plist version=\"1.0\"><dict><key>accountsMap</key><dict><key>Accounts</key>"
            + $"<dict><key>alice</key><dict><key>Id</key><string>{alice}</string><key>{alice}</key><dict/></dict></dict></dict></dict></plist>");

        await PassAsync(services);
        // The file names are sorted so that the two listings compare by content.
        var first = Directory.GetFiles(directory).Order().ToList();
        await PassAsync(services, withReply: false);
        var second = Directory.GetFiles(directory).Order().ToList();

        // Once Reply is no longer sent, only the Corporate signature of each of the three accounts
        // is left.
        Assert.Equal(3, second.Count(file => file.EndsWith(".mimef")));
        // The second listing is a subset of the first: kept signatures keep their file names, and
        // no new file appears.
        Assert.Subset(first.ToHashSet(), second.ToHashSet());
        // The single .mailsignature file, the user's own, is left untouched.
        Assert.Single(second, file => file.EndsWith(".mailsignature"));
        var removed = first.Except(second).Select(Path.GetFileNameWithoutExtension).ToList();
        // Six .mimef files went down to three, so the three removed names are the Reply
        // signatures.
        Assert.Equal(3, removed.Count);
        // A property list with one keyed dict per signature written, and nothing beside them.
        var allSignatures = Assert.IsType<NSDictionary>(PropertyListParser.Parse(Path.Combine(directory, "AllSignatures.plist")));
        Assert.Equal(second.Where(file => file.EndsWith(".mimef")).Select(Path.GetFileNameWithoutExtension), allSignatures.Keys.Order());
        Assert.All(allSignatures.Values, value => Assert.IsType<NSDictionary>(value));
        // Alice's entry in the accounts map lists her one signature left, its id with its dict.
        var accountsMap = (NSDictionary)PropertyListParser.Parse(Path.Combine(directory, "AccountsMap.plist"));
        // The lookup walks the nested dicts: accountsMap, then Accounts, then the alice entry,
        // then the key named by her account id.
        var aliceSignatures = (NSDictionary)((NSDictionary)((NSDictionary)((NSDictionary)accountsMap["accountsMap"])["Accounts"])["alice"])[alice];
        Assert.Equal(second.Where(file => file.EndsWith(".mimef") && MimeMessage.Load(file).Headers["X-Melmeto-Address"] == "alice@example.com")
            .Select(Path.GetFileNameWithoutExtension), aliceSignatures.Keys);
        Assert.IsType<NSDictionary>(Assert.Single(aliceSignatures.Values));
    }

    [Fact]
    public void Loader_ReadsTheMailAccounts_AndNoneFromADatabaseWithoutThem()
    {
        var home = TestSupport.CreateSampleHome();
        using var services = TestSupport.CreateServices();
        var loader = services.GetRequiredService<IMacMailAccountLoader>();

        // The accounts come back in this order: alice, bob, then carol.
        Assert.Equal(new[] { "alice@example.com", "bob@example.com", "carol@other.org" },
            loader.GetAccounts().Select(account => account.EmailAddress.Address.Address));

        // With pooling off, the connection releases the database file on dispose, so the
        // File.Delete below can remove it.
        using (var connection = new SqliteConnection($"Data Source={Path.Combine(home, "Library", "Accounts", "Accounts4.sqlite")};Pooling=False"))
        {
            connection.Open();
            using var command = connection.CreateCommand();
            // Only rows of account type 2 are left, and none of them yields a Mail account.
            command.CommandText = "DELETE FROM ZACCOUNT WHERE ZACCOUNTTYPE <> 2";
            command.ExecuteNonQuery();
        }

        Assert.Empty(loader.GetAccounts());
        File.Delete(Path.Combine(home, "Library", "Accounts", "Accounts4.sqlite"));
        // With the database gone, the loader returns an empty list rather than throwing.
        Assert.Empty(loader.GetAccounts());
    }
}
