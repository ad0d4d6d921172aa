using System.Text.Json;

namespace Syrora.OneApp.Lib.InternalFramework.Json;

/// <summary>
/// Resolved through the container; JsonWrapper is the registered implementation.
/// </summary>
public interface IJsonSerializer
{
    /// <summary>
    /// Attempt to the serialize the given data.
    /// </summary>
    /// <exception cref="JsonException"></exception>
    string Serialize<T>(T data, JsonSerializerOptions? options = null);
}
