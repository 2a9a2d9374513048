/*
 * Integration tests of per-user delivery and of the background job queue. Three tests push the
 * same pair of events through the queued, awaited and raw-byte senders and compare the exact JSON
 * envelope each user receives. Others check that queued jobs run one after another despite
 * failures and time limits. Further tests check that events of a tracked type sent to an offline
 * user are replayed on connect, unless missed events are disabled.
 */
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Sellerix.BackgroundService.Interfaces;
using Sellerix.Protocol.Http.Events;
using Sellerix.SignalR.DAL.Repository;
using Sellerix.SignalR.Integration.Interfaces;
using Sellerix.SignalR.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration.Tests;

public class UserEventTests
{
    private static readonly NoteResponse Note = new("note");
    private static readonly AlertResponse Alert = new("alert");
    private static readonly ChangedDto Changed = new("changed");

    /// <summary>
    /// send gives Note with Changed to user 1, then Alert to user 2; each user gets only its own.
    /// </summary>
    private static async Task AssertEachUserGetsItsEvent(Func<TestHost, Task> send)
    {
        await using var host = await TestHost.StartAsync();
        var one = await host.ConnectAsync(1);
        var two = await host.ConnectAsync(2);
        await send(host);
        // The envelope holds the type name, the payload and the changed properties, which are null
        // when none were passed.
        Assert.Equal("""{"EventName":"NoteResponse","Data":{"Text":"note"},"ChangedProperties":{"Name":"changed"}}""",
            Encoding.UTF8.GetString(await one.NextAsync()));
        Assert.Equal("""{"EventName":"AlertResponse","Data":{"Text":"alert"},"ChangedProperties":null}""",
            Encoding.UTF8.GetString(await two.NextAsync()));
    }

    [Fact]
    public Task QueuedSender() => AssertEachUserGetsItsEvent(host =>
    {
        var sender = host.Get<IEventSender<IBaseDTO>>();
        sender.SendUserEvent(1, Note, default, Changed);
        sender.SendUserEvent(2, Alert, default);
        return Task.CompletedTask;
    });

    [Fact]
    public Task AwaitedSender() => AssertEachUserGetsItsEvent(async host =>
    {
        var sender = host.Get<IEventSenderAsync<IBaseDTO>>();
        await sender.SendUserEventAsync(1, Note, default, Changed);
        await sender.SendUserEventAsync(2, Alert, default);
    });

    [Fact]
    public Task RawBytesSender() => AssertEachUserGetsItsEvent(async host =>
    {
        var server = host.Get<IApiEventServer<IBaseDTO>>();
        var sender = host.Get<IGenericEventSenderAsync<byte[]>>();
        // EventToBytes builds the same envelope the other senders produce, so the shared assertion
        // still applies. null! means no changed properties and shows as null in the JSON.
        await sender.SendUserEventAsync(1, server.EventToBytes(Note, Changed), false, default);
        await sender.SendUserEventAsync(2, server.EventToBytes(Alert, null!), false, default);
    });

    [Fact]
    public async Task QueueRunsJobsInOrderPastFailuresAndTimeouts()
    {
        await using var host = await TestHost.StartAsync();
        var queue = host.Get<IBackgroundServiceHelper>();
        var ran = new List<string>();
        var done = new TaskCompletionSource();
        // Only the hang job's limit of 100 is shorter than its work. Its token is therefore
        // cancelled, and its finally block records "timed out".
        queue.Enqueue<IConnectionServices>(async (_, _) => { await Task.Delay(300); ran.Add("slow"); }, "slow", "", 3000);
        // This job throws without adding to ran. Reaching "last" shows the failure did not stop
        // the queue.
        queue.Enqueue<IConnectionServices>((_, _) => throw new InvalidOperationException(), "fails", "", 3000);
        queue.Enqueue<IConnectionServices>(async (_, token) =>
        {
            try { await Task.Delay(Timeout.Infinite, token); }
            finally { ran.Add("timed out"); }
        }, "hangs", "", 100);
        queue.Enqueue<IConnectionServices>((_, _) => { ran.Add("last"); done.SetResult(); return Task.CompletedTask; }, "last", "", 3000);
        await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // This order holds only if each job waits for the one before it. Otherwise the 300 ms slow
        // job would finish after the rest.
        Assert.Equal(["slow", "timed out", "last"], ran);
    }

    private static Task<TestHost> StartTrackingAlertsAsync(params string[] settings) =>
        TestHost.StartAsync(services => services.AddSingleton(new BaseHttpEvents(typeof(AlertResponse))), settings);

    [Fact]
    public async Task TrackedEventsForAnOfflineUserAreReplayedInOrderOnConnect()
    {
        await using var host = await StartTrackingAlertsAsync();
        var sender = host.Get<IEventSenderAsync<IBaseDTO>>();
        await sender.SendUserEventAsync(3, new AlertResponse("first"), default);
        // NoteResponse is not tracked, so it must not be replayed when user 3 connects.
        await sender.SendUserEventAsync(3, new NoteResponse("untracked"), default);
        await sender.SendUserEventAsync(3, new AlertResponse("second"), default);

        var client = await host.ConnectAsync(3);
        Assert.Equal("first", await client.NextTextAsync());
        Assert.Equal("second", await client.NextTextAsync());
        // This event is sent live after the replay. Getting it next shows "untracked" was not
        // replayed after the two alerts.
        await sender.SendUserEventAsync(3, new NoteResponse("fence"), default);
        Assert.Equal("fence", await client.NextTextAsync());
        var missedEvents = host.Get<IMissedEventRepository>();
        // Polling, rather than a single check, allows the stored events to be cleared some time
        // after they were replayed.
        await TestHost.WaitUntil(async () => (await missedEvents.GetMissedEventsByUserId("3", default)).Count == 0);
    }

    [Fact]
    public async Task NothingIsReplayedWhenMissedEventsAreDisabled()
    {
        await using var host = await StartTrackingAlertsAsync("--SignalR.StackExchangeRedis:MissedEventsDisabled=true");
        var sender = host.Get<IEventSenderAsync<IBaseDTO>>();
        await sender.SendUserEventAsync(3, new AlertResponse("kept"), default);
        var client = await host.ConnectAsync(3);
        await sender.SendUserEventAsync(3, new NoteResponse("fence"), default);
        // Getting the fence first shows "kept" was not replayed.
        Assert.Equal("fence", await client.NextTextAsync());
    }
}
