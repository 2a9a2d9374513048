namespace Sellerix.Protocol.RequestAndResponse;

/// <summary>
/// Marks a response object that can be sent as an event.
/// </summary>
public interface IBaseResponse
{
}
