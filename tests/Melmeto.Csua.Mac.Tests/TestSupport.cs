using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Download;
using Melmeto.Csua.Mac.MacMail;
using Melmeto.Csua.Mac.Outlook;
using Melmeto.Csua.Mac.PropertyList;
using Melmeto.Csua.Mac.UI;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Melmeto.Csua.Mac.Tests;

/// <summary>
/// Tests that set HOME or read the files under it run one at a time.
/// </summary>
[CollectionDefinition("Home", DisableParallelization = true)]
public sealed class HomeCollection
{
}

internal static class TestSupport
{
    public static readonly Guid CorporateId = Guid.Parse("8d7c2f3a-4b1e-4c9d-9f2a-1e6b5c4d3a21");
    public static readonly Guid ReplyId = Guid.Parse("2b9e4d6f-7a3c-4e8b-a1d5-6c2f0e9b8a74");

    public static string RepositoryRoot { get; } = FindRoot(AppContext.BaseDirectory);

    /// <summary>
    /// A new HOME laid out by the sample-library stand-in, set as this process's HOME.
    /// </summary>
    public static string CreateSampleHome()
    {
        var home = Directory.CreateTempSubdirectory("csua-home-").FullName;
        using var python = Process.Start("python3", new[] { Path.Combine(RepositoryRoot, "stubs", "sample-library.py"), home })!;
        python.WaitForExit();
        Assert.Equal(0, python.ExitCode);
        Environment.SetEnvironmentVariable("HOME", home);
        return home;
    }

    /// <summary>
    /// The library's services with the app's own implementations, as the app's host wires them.
    /// </summary>
    public static ServiceProvider CreateServices(Action<IServiceCollection> configure = null)
    {
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(RepositoryRoot, "Melmeto.Csua.Mac.UI", "appsettings.json"))
            .Build();
        var services = new ServiceCollection()
            .AddLogging()
            .AddCsuaServices(configuration)
            .AddSingleton<IPListEditor, PListEditor>()
            .AddSingleton<IImageResizer, ImageResizer>()
            .AddSingleton<IMacInfo>(new MacInfo())
            .AddSingleton<IArchiver, Archiver>()
            .AddSingleton<IArchiveAccessor, ArchiveAccessor>()
            .AddSingleton<IOutlookProfilePreferencesEditor, OutlookProfilePreferencesEditor>();
        configure?.Invoke(services);
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// What the service stand-in sends: a Corporate signature showing a 240x80 logo at width 120,
    /// and, unless left out, a Reply signature; Corporate for new messages, Reply for replies.
    /// </summary>
    public static SignatureResponse Response(string address, bool withReply = true)
    {
        var logo = File.ReadAllBytes(Path.Combine(RepositoryRoot, "stubs", "SignatureService", "templates", "images", "logo.png"));
        var signatures = new List<RenderedSignature>
        {
            new(CorporateId, "Corporate",
                new[] { new RenderedBody($"<p>{address}</p><p><img src=\"cid:logo.png\" width=\"120\" alt=\"Logo\"></p>", "text/html", BodyPosition.Between) },
                new[] { new RenderedAttachment(logo, "image/png", "logo.png", "logo.png", true) }, false),
        };

        if (withReply)
        {
            signatures.Add(new RenderedSignature(ReplyId, "Reply", new[] { new RenderedBody($"<p>Reply {address}</p>", "text/html", BodyPosition.Between) },
                Array.Empty<RenderedAttachment>(), false));
        }

        return new SignatureResponse(new SignatureOutlookSettings(CorporateId, ReplyId, false, 30, false), signatures);
    }

    public static string OutlookProfilePath(string home)
        => Path.Combine(home, "Library", "Group Containers", "UBF8T346G9.Office", "Outlook", "Outlook 15 Profiles", "Main Profile");

    public static string MailSignaturesPath(string home) => Path.Combine(home, "Library", "Mail", "V10", "MailData", "Signatures");

    private static string FindRoot(string directory)
        => File.Exists(Path.Combine(directory, "Melmeto.Csua.Mac.sln")) ? directory : FindRoot(Path.GetDirectoryName(directory.TrimEnd('/'))!);
}

/// <summary>
/// Marks every address downloaded with the response made for it.
/// </summary>
internal sealed class FakeDownloader : ISignatureDownloader
{
    public bool WithReply { get; set; } = true;

    public Task DownloadSignaturesAsync(IReadOnlyCollection<MailClientAddress> addresses, CancellationToken cancel)
    {
        foreach (var address in addresses)
        {
            address.Status = UpdateStatus.Downloaded;
            address.DownloadResult = TestSupport.Response(address.Address.Address, WithReply);
        }

        return Task.CompletedTask;
    }
}
