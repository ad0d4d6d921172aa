/*
 * Immutable cache record pairing a model with its lookup key, creation time and storage Guid;
 * JsonConstructor lets System.Text.Json rebuild it through this constructor.
 */
using System;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.CCS.Caching;

public sealed class CacheData<T> : IStoreable
{
    [JsonConstructor]
    public CacheData(Guid id, string key, T model, DateTime creationDate)
    {
        Model = model;
        Key = key;
        CreationDate = creationDate;
        Id = id;
    }

    public T Model { get; }

    public string Key { get; }

    public DateTime CreationDate { get; }

    public Guid Id { get; }
}
