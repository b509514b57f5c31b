/*
 * Starts the Cocoa application. The app delegate builds a CsuaHost from the command-line arguments
 * and a MacInfo, registering the Mac-specific services as singletons. The host is started once
 * launching finishes and stopped when the app is about to terminate.
 */
using System;
using System.Linq;
using AppKit;
using Melmeto.Csua.Mac.Logging;
using Melmeto.Csua.Mac.MacMail;
using Melmeto.Csua.Mac.Outlook;
using Melmeto.Csua.Mac.PropertyList;
using Foundation;
using Microsoft.Extensions.DependencyInjection;

namespace Melmeto.Csua.Mac.UI;

internal static class MainClass
{
    static void Main(string[] args)
    {
        // Init has to run before Main, which then runs the AppKit event loop.
        NSApplication.Init();
        NSApplication.Main(args);
    }
}

/// <summary>
/// Register exposes the class to Objective-C under the name AppDelegate.
/// </summary>
[Register("AppDelegate")]
public class AppDelegate : NSApplicationDelegate
{
    private const string LogPrefix = "[Critical] [0] ";
    private readonly CsuaHost _host;
    private readonly OsLog _log = new(nameof(AppDelegate));

    public AppDelegate()
    {
        var macInfo = new MacInfo();

        // Skip(1) drops the executable path, so [app, --x] becomes [--x]. The same MacInfo
        // instance goes to the host and into the service collection.
        _host = new CsuaHost(Environment.GetCommandLineArgs().Skip(1).ToArray(), macInfo,
            services => ConfigureServices(services, macInfo));
    }

    private void ConfigureServices(IServiceCollection services, IMacInfo macInfo)
    {
        services
            .AddSingleton<IPListEditor, PListEditor>()
            .AddSingleton<IImageResizer, ImageResizer>()
            .AddSingleton(macInfo)
            .AddSingleton<IArchiver, Archiver>()
            .AddSingleton<IArchiveAccessor, ArchiveAccessor>()
            .AddSingleton<IOutlookProfilePreferencesEditor, OutlookProfilePreferencesEditor>()
            ;
    }

    public override void DidFinishLaunching(NSNotification notification)
    {
        _log.Log(OsLogLevel.Fault, LogPrefix + "AppDelegate.DidFinishLaunching");
        _host.Start();
    }

    public override void WillTerminate(NSNotification notification)
    {
        _log.Log(OsLogLevel.Fault, LogPrefix + "AppDelegate.WillTerminate");
        // Stopping the host lets the update service finish its pass and shut down gracefully.
        _host.Stop();
    }
}
