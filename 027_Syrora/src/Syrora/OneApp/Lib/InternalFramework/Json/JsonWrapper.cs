/*
 * Wraps System.Text.Json behind IJsonDeserializer and IJsonSerializer, and is registered under
 * both.
 */
using System.Text.Json;

namespace Syrora.OneApp.Lib.InternalFramework.Json;

public sealed class JsonWrapper : IJsonDeserializer, IJsonSerializer
{
    public T Deserialize<T>(string json, JsonSerializerOptions? options = null)
    {
        // JSON text null deserializes to null for a reference type, which becomes a JsonException
        // instead of being returned.
        return System.Text.Json.JsonSerializer.Deserialize<T>(json, options) ??
               throw new JsonException($"Couldn't deserialize {typeof(T)}");
    }

    public string Serialize<T>(T data, JsonSerializerOptions? options = null)
    {
        return System.Text.Json.JsonSerializer.Serialize(data, options ?? new JsonSerializerOptions()) ??
               throw new JsonException($"Couldn't serialize {typeof(T)}");
    }
}
