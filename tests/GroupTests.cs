/*
 * Integration tests of group delivery through the queued, awaited and byte-array senders. They
 * check that membership is stored per user, so it reaches a later connection, and that two hosts
 * share sends over Redis.
 */
using Sellerix.SignalR.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration.Tests;

public class GroupTests
{
    [Fact]
    public async Task GroupSendsReachMembersUntilTheyLeaveAndSendToAllReachesEveryone()
    {
        await using var host = await TestHost.StartAsync();
        var one = await host.ConnectAsync(1);
        var two = await host.ConnectAsync(2);
        var three = await host.ConnectAsync(3);
        var sender = host.Get<IEventSender<IBaseDTO>>();
        // Queued calls return at once, and the assertions expect them to apply in the order
        // issued. So user 1 leaves red before the third send and never gets "after leave", and
        // user 3, in no group, gets only "all".
        sender.JoinGroup(1, "red");
        sender.JoinGroup(2, "blue");
        sender.SendGroupEvent("red", new NoteResponse("red"));
        sender.SendGroupEvent("blue", new NoteResponse("blue"));
        sender.LeaveGroup(1, "red");
        sender.SendGroupEvent("red", new NoteResponse("after leave"));
        sender.SendAllEvent(new NoteResponse("all"));

        Assert.Equal("red", await one.NextTextAsync());
        Assert.Equal("all", await one.NextTextAsync());
        Assert.Equal("blue", await two.NextTextAsync());
        Assert.Equal("all", await two.NextTextAsync());
        Assert.Equal("all", await three.NextTextAsync());
    }

    [Fact]
    public async Task AMembersLaterConnectionIsInItsGroups()
    {
        await using var host = await TestHost.StartAsync();
        var bytesSender = host.Get<IGenericEventSenderAsync<byte[]>>();
        var sender = host.Get<IEventSenderAsync<IBaseDTO>>();
        // The user joins before having any connection, which checks that a later connection picks
        // up the stored membership.
        await bytesSender.JoinGroupAsync(4, "red", default);
        var client = await host.ConnectAsync(4);
        await sender.SendGroupEventAsync("red", new NoteResponse("red"), default);
        Assert.Equal("red", await client.NextTextAsync());

        await bytesSender.LeaveGroupAsync(4, "red", default);
        // A one-byte payload is not JSON. If it reached the client, NextTextAsync would fail
        // instead of returning the fence text.
        await bytesSender.SendGroupEventAsync("red", [1], default);
        await sender.SendUserEventAsync(4, new NoteResponse("fence"), default);
        Assert.Equal("fence", await client.NextTextAsync());
    }

    [Fact]
    public async Task InstancesWithOneEventKeyShareSendsThroughRedis()
    {
        // Both hosts get one shared database and event key. These settings come after StartAsync's
        // defaults, so they replace each host's own database and the Redis server setting.
        string[] shared = [TestHost.NewDatabase(), "--SignalR.StackExchangeRedis:Server=127.0.0.1",
            "--SignalR.StackExchangeRedis:Port=6379", $"--SignalR.StackExchangeRedis:EventKey={Guid.NewGuid()}"];
        await using var first = await TestHost.StartAsync(null, shared);
        await using var second = await TestHost.StartAsync(null, shared);
        var client = await first.ConnectAsync(5);
        var sender = second.Get<IEventSender<IBaseDTO>>();
        sender.SendUserEvent(5, new NoteResponse("user"), default);
        Assert.Equal("user", await client.NextTextAsync());
        sender.JoinGroup(5, "red");
        sender.SendGroupEvent("red", new NoteResponse("group"));
        Assert.Equal("group", await client.NextTextAsync());
    }
}
