using System.Text.Json;

namespace Sellerix.ByteParser.DataTypes;

/// <summary>
/// Converts payloads to and from bytes: a byte[] stays as it is, any other type is JSON.
/// </summary>
public static class DataTypeExtensions
{
    public static T ToDataType<T>(this byte[] data)
    {
        return data is T value ? value : JsonSerializer.Deserialize<T>(data)!;
    }

    public static byte[] ToBytes<T>(this T value)
    {
        return value as byte[] ?? JsonSerializer.SerializeToUtf8Bytes(value);
    }
}
