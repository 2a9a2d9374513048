/*
 * Settings bound from the SectionKey section: Redis backplane endpoint, password, channel prefix,
 * and the missed-event replay switch.
 */
namespace Sellerix.SignalR.Integration.Configuration;

public class SignalrConfiguration
{
    public const string SectionKey = "SignalR.StackExchangeRedis";
    public string Server { get; set; }
    public int Port { get; set; }
    public string Password { get; set; }
    public string EventKey { get; set; }
    public bool MissedEventsDisabled { get; set; }
}
