using System.Text.Json;

namespace Syrora.OneApp.Lib.InternalFramework.Json;

/// <summary>
/// Resolved through the container; JsonWrapper is the registered implementation.
/// </summary>
public interface IJsonDeserializer
{
    /// <summary>
    /// Attempt to the deserialize the given data into the given type.
    /// </summary>
    /// <exception cref="JsonException">If the deserialization fails</exception>
    T Deserialize<T>(string json, JsonSerializerOptions? options = null);
}
