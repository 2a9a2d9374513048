using System.Text.Json;
using Sellerix.Protocol.Types.Interfaces;

namespace Sellerix.Protocol.Types;

/// <summary>
/// Writes values as UTF-8 JSON.
/// </summary>
public class JsonProtocolSerializer : IProtocolSerializer
{
    public byte[] Serialize(object value, Type type)
    {
        return JsonSerializer.SerializeToUtf8Bytes(value, type);
    }
}
