namespace Sellerix.Protocol.Types.Interfaces;

public interface IProtocolSerializer
{
    /// <summary>
    /// Serializes value as the given type.
    /// </summary>
    byte[] Serialize(object value, Type type);
}
