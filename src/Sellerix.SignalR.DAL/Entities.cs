namespace Sellerix.SignalR.DAL.Repository;

/// <summary>
/// A live connection of a user to a hub.
/// </summary>
public class Connection
{
    public string ConnectionId { get; set; } = string.Empty;
    public string HubId { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
}

/// <summary>
/// A user's membership of a group in a hub.
/// </summary>
public class GroupUser
{
    public long Id { get; set; }
    public string HubId { get; set; } = string.Empty;
    public string GroupId { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
}

/// <summary>
/// A connection that was added to a group.
/// </summary>
public class GroupConnection
{
    public long Id { get; set; }
    public string HubId { get; set; } = string.Empty;
    public string GroupId { get; set; } = string.Empty;
    public string ConnectionId { get; set; } = string.Empty;
}

/// <summary>
/// A user event that was kept because the user had no connection.
/// </summary>
public class MissedEvent
{
    public long Id { get; set; }
    public string UserId { get; set; } = string.Empty;
    public byte[] Data { get; set; } = [];
    public DateTime CreatedAt { get; set; }
}
