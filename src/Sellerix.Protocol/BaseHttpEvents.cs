namespace Sellerix.Protocol.Http.Events;

/// <summary>
/// The host's event catalogue: the response types whose undelivered user events are kept for
/// replay.
/// </summary>
public class BaseHttpEvents
{
    private readonly HashSet<Type> _trackedEvents;

    public BaseHttpEvents(params Type[] trackedEvents)
    {
        _trackedEvents = trackedEvents.ToHashSet();
    }

    public bool IsTracked(Type eventType)
    {
        return _trackedEvents.Contains(eventType);
    }
}
