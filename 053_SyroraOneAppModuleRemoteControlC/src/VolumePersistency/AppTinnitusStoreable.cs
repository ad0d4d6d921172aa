/*
 * Holds the single tinnitus record: a fixed id and the list of per-program, per-side entries that
 * the repository edits and writes back.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.RemoteControl.Core.VolumePersistency;

/// <summary>
///     Used for persisting app-specified tinnitus values to database
/// </summary>
public sealed class AppTinnitusStoreable : IStoreable
{
    /// <summary>
    /// Deserialization goes through this constructor, so its parameter names must keep matching the
    /// Id and SavedValues properties.
    /// </summary>
    [JsonConstructor]
    public AppTinnitusStoreable(Guid id, List<AppTinnitusPersistencyRepository.StorageDto> savedValues)
    {
        Id = id;
        SavedValues = savedValues;
    }

    public Guid Id { get; }
    /// <summary>
    /// Settable so the repository can store a replacement list when the loaded one was null.
    /// </summary>
    public List<AppTinnitusPersistencyRepository.StorageDto> SavedValues { get; set; }
}
