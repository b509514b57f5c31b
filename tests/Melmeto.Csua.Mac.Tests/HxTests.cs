/*
 * Checks the Hx side of the app. One test saves profile preferences twice through the editor,
 * changing the account ids in the file's keys between the two saves, and then loads them back. The
 * other checks which Hx accounts the loader reports as the preferences file changes or goes away.
 * Each test first builds a fresh sample HOME, and the Home collection keeps these tests from
 * running alongside others that set HOME.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Xml.Linq;
using Melmeto.Csua.Mac.Outlook;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Melmeto.Csua.Mac.Tests;

[Collection("Home")]
public class HxTests
{
    [Fact]
    public void ProfilePreferences_RoundTripThroughTheArchivedRecordIds_KeepingTheRestOfTheFile()
    {
        var home = TestSupport.CreateSampleHome();
        using var services = TestSupport.CreateServices();
        var editor = services.GetRequiredService<IOutlookProfilePreferencesEditor>();
        var path = Path.Combine(TestSupport.OutlookProfilePath(home), "ProfilePreferences.plist");
        var preferences = new OutlookProfilePreferences();
        preferences.DefaultSignatures[new MailAddress("hx@example.com")] = new OutlookDefaultSignatures { NewMessage = 5, RepliesOrForwards = 6 };

        editor.SavePreferences(path, preferences);
        // Outlook's own account id in the keys stays: unchanged entries and a changed record id alike.
        var document = XDocument.Load(path);
        var entryKeys = document.Descendants("key").Where(key => key.Value.StartsWith("*.")).ToList();
        // Every entry key is rewritten to a different id in front of the colon, keeping the part
        // from the colon on, so the next save has to carry this id over rather than put its own
        // back.
        entryKeys.ForEach(key => key.Value = "*.99999999-8888-4777-8666-555555555555" + key.Value[key.Value.IndexOf(':')..]);
        File.WriteAllText(path, document.ToString());
        preferences.DefaultSignatures[new MailAddress("hx@example.com")].RepliesOrForwards = 9;
        editor.SavePreferences(path, preferences);
        var loaded = editor.LoadPreferences(path);

        // The second save changed one value, yet the keys still match the rewritten ones, in the
        // same order.
        Assert.Equal(entryKeys.Select(key => key.Value),
            XDocument.Load(path).Descendants("key").Where(key => key.Value.StartsWith("*.")).Select(key => key.Value));

        var (address, defaults) = Assert.Single(loaded.DefaultSignatures);
        Assert.Equal("hx@example.com", address.Address);
        // NewMessage keeps its first value of 5, while RepliesOrForwards takes the 9 set before
        // the second save.
        Assert.Equal((5L, 9L), (defaults.NewMessage, defaults.RepliesOrForwards));
        // Text of the sample file outside the signature entries survives both saves.
        Assert.Contains("Main Profile", File.ReadAllText(path));
        // The first data element holds an archive whose ASCII text names the record id field.
        var archive = Convert.FromBase64String(XDocument.Load(path).Descendants("data").First().Value);
        Assert.Contains("ECRecordUID", Encoding.ASCII.GetString(archive));
    }

    [Fact]
    public void Loader_FindsTheHxAccountsOfOutlooksPreferences_AndNoneWithoutThem()
    {
        var home = TestSupport.CreateSampleHome();
        using var services = TestSupport.CreateServices();
        var loader = services.GetRequiredService<IOutlookHxAccountLoader>();

        var account = Assert.Single(loader.GetAccounts());
        Assert.Equal("hx@example.com", account.Address.Address);

        var preferences = services.GetRequiredService<IOutlookPaths>().GetOutlookPreferencesPath();
        File.WriteAllText(preferences, "<plist version=\"1.0\"><dict><key>Accounts</key><array><string>alice@example.com</string></array></dict></plist>");
        // A preferences file whose account list holds only alice yields no Hx account.
        Assert.Empty(loader.GetAccounts());
        File.Delete(preferences);
        // With the file deleted the loader returns an empty list rather than throwing.
        Assert.Empty(loader.GetAccounts());
    }
}
