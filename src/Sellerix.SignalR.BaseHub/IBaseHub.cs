namespace Sellerix.SignalR.BaseHub.Hubs.Interfaces;

/// <summary>
/// The client methods of the hub.
/// </summary>
public interface IBaseHub
{
    Task ReceiveEvent(object data);
}
