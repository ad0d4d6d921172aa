/*
 * Pairs an entity's Id with its System.Text.Json form, which is the shape KeyValueRepository
 * stores in each row.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Storage.Database;

public sealed class KeySerializedValue<T> : IStoreable where T : class, IStoreable
{
    public Guid Id { get; set; }
    public string SerializedValue { get; set; }

    public KeySerializedValue(Guid id, string serializedValue)
    {
        Id = id;
        SerializedValue = serializedValue;
    }

    public static KeySerializedValue<T> Create(T value)
    {
        return Create(value, false);
    }

    public static KeySerializedValue<T> CreateWithConcreteType(T value)
    {
        return Create(value, true);
    }

    /// <summary>
    /// Without forceUseConcreteType the serializer uses T, so properties found only on a derived
    /// runtime type are left out. With it, the runtime type is used.
    /// </summary>
    private static KeySerializedValue<T> Create(T value, bool forceUseConcreteType)
    {
        var serializedValue = forceUseConcreteType
            ? JsonSerializer.Serialize(value, value.GetType())
            : JsonSerializer.Serialize(value);
        
        var id = value.Id;
        
        return new KeySerializedValue<T>(id, serializedValue);
    }

    /// <summary>
    /// Any deserialization exception, such as one from malformed JSON, yields null instead of
    /// propagating.
    /// </summary>
    public T? GetValue()
    {
        try
        {
            return JsonSerializer.Deserialize<T>(SerializedValue);
        }
        catch
        {
            return null;
        }
    }
}
