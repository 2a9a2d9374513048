namespace Sellerix.Protocol.Http.RequestAndResponse;

/// <summary>
/// The envelope sent to clients. Data and ChangedProperties are typed object so that the
/// serializer writes the properties of their runtime types.
/// </summary>
public class CustomHttpEventData
{
    public string EventName { get; set; } = string.Empty;
    public object? Data { get; set; }
    public object? ChangedProperties { get; set; }
}
