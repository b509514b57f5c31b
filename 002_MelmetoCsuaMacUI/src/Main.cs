using System.Runtime.CompilerServices;
using AppKit;
using Melmeto.Csua.Mac.Logging;
using Melmeto.Csua.Mac.MacMail;
using Foundation;
using Microsoft.Extensions.DependencyInjection;

namespace Melmeto.Csua.Mac.UI;

internal static class MainClass
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    static void Main(string[] args)
    {
        // Init must run before Main so AppKit is ready before the run loop starts. Main does not
        // return while the app runs.
        NSApplication.Init();
        NSApplication.Main(args);
    }
}

[Register("AppDelegate")]
public class AppDelegate : NSApplicationDelegate
{
    private const string LogPrefix = "[Critical] [0] ";
    private readonly CsuaHost _host;
    private readonly OsLog _log = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AppDelegate()
    {
        var macInfo = new MacInfo();

        // The host gets only a configuration callback here. The same MacInfo instance is captured
        // and handed to the service collection.
        _host = new CsuaHost(services => ConfigureServices(services, macInfo));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ConfigureServices(IServiceCollection services, IMacInfo macInfo)
    {
        services
            .AddSingleton<IPListEditor, PListEditor>()
            .AddSingleton<IImageResizer, ImageResizer>()
            .AddSingleton(macInfo)
            ;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void DidFinishLaunching(NSNotification notification)
    {
        _log.Write(LogPrefix + "AppDelegate.DidFinishLaunching");
        // The host starts only once launching has finished, not in the constructor.
        _host.Start();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void WillTerminate(NSNotification notification)
    {
        _log.Write(LogPrefix + "AppDelegate.WillTerminate");
    }
}
