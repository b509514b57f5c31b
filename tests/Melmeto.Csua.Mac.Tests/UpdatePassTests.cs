/*
 * Runs a full update pass with the fake downloader over the sample HOME. It checks the Outlook
 * profile, Hx and Mail results and the returned wait. A second test runs the update service over
 * an updater that always throws. There, a local event receiver catches the service's error event,
 * and a clock whose delay never ends on its own catches its wait. The service therefore stays
 * inside the retry wait until StopAsync cancels it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Backup;
using Melmeto.Csua.Mac.Download;
using Melmeto.Csua.Mac.IPC;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Melmeto.Csua.Mac.Tests;

[Collection("Home")]
public class UpdatePassTests
{
    [Fact]
    public async Task Pass_WritesOutlookHxAndMailSignaturesAndReturnsTheServiceFrequency()
    {
        var home = TestSupport.CreateSampleHome();
        using var services = TestSupport.CreateServices(s => s.AddSingleton<ISignatureDownloader, FakeDownloader>());

        var wait = await services.GetRequiredService<ISignatureUpdater>().UpdateSignaturesAsync(CancellationToken.None);

        // The 30 minutes is the frequency set in the fake response's settings.
        Assert.Equal(TimeSpan.FromMinutes(30), wait);
        var metadata = Directory.GetFiles(TestSupport.OutlookProfilePath(home), "*" + Constants.MetadataExtension, SearchOption.AllDirectories)
            .Select(File.ReadAllText).ToList();
        // Two templates each for alice and bob (profile accounts) and hx (Hx account).
        Assert.Equal(6, metadata.Count);
        // Two of the six metadata files belong to the Hx address, one per template.
        Assert.Equal(2, metadata.Count(text => text.Contains("hx@example.com")));
        Assert.Contains("DefaultSignatures", File.ReadAllText(Path.Combine(TestSupport.OutlookProfilePath(home), "ProfilePreferences.plist")));
        // Two templates each for the Mail accounts alice, bob and carol.
        Assert.Equal(6, Directory.GetFiles(TestSupport.MailSignaturesPath(home), "*.mimef").Length);
    }

    private sealed class FailingUpdater : ISignatureUpdater
    {
        /// <summary>
        /// Throws on the call itself rather than returning a faulted task.
        /// </summary>
        public Task<TimeSpan> UpdateSignaturesAsync(CancellationToken cancel) => throw new InvalidOperationException("pass failed");
    }

    private sealed class NoBackup : ISignatureBackup
    {
        public void BackupSignatures()
        {
        }
    }

    private sealed class RecordingTime : ITime
    {
        public List<TimeSpan> Delays { get; } = new();

        /// <summary>
        /// Completes at the first Delay, so the test knows the service has reached its wait.
        /// </summary>
        public TaskCompletionSource Waited { get; } = new();

        public DateTimeOffset Now => DateTimeOffset.Now;

        public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;

        public Task Delay(TimeSpan delay, CancellationToken cancellationToken)
        {
            Delays.Add(delay);
            // TrySetResult makes later calls harmless, where SetResult would throw on a second
            // call.
            Waited.TrySetResult();
            // The returned task ends only through cancellation, so the service stays in this delay
            // until it is stopped.
            return Task.Delay(Timeout.Infinite, cancellationToken);
        }
    }

    [Fact]
    public async Task Service_AfterAFailedPass_SendsTheErrorAndWaitsTheRetryDelay()
    {
        using var receiver = new EventReceiver();
        var time = new RecordingTime();
        using var service = new SignatureUpdateService(new FailingUpdater(), NullLogger<SignatureUpdateService>.Instance, new NoBackup(), time,
            new EventSender(receiver.Port));

        // A receive that timed out leaves the event to the next call.
        await Assert.ThrowsAsync<TimeoutException>(() => receiver.Receive(TimeSpan.FromMilliseconds(50)));
        await service.StartAsync(CancellationToken.None);
        var updateEvent = await receiver.Receive(TimeSpan.FromSeconds(10));
        // The test waits for both the error event and the start of the retry delay before it stops
        // the service.
        await time.Waited.Task.WaitAsync(TimeSpan.FromSeconds(10));
        await service.StopAsync(CancellationToken.None);

        Assert.False(updateEvent.Success);
        Assert.Equal("pass failed", updateEvent.Error);
        // A single 10-second delay is recorded: the retry wait after the failure, not a frequency
        // returned by a pass.
        Assert.Equal(new[] { TimeSpan.FromSeconds(10) }, time.Delays);
    }
}
