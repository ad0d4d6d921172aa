/*
 * Immutable record holding the shown flag under an id. JsonConstructor lets System.Text.Json fill
 * the get-only properties.
 */
using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Storage.RepetitiveDisconnectionsNotification;

public sealed class RepetitiveDisconnectionsWasShownStoreable : IStoreable
{
    [JsonConstructor]
    public RepetitiveDisconnectionsWasShownStoreable(Guid id, bool repetitiveDisconnectionsWasShown)
    {
        Id = id;
        RepetitiveDisconnectionsWasShown = repetitiveDisconnectionsWasShown;
    }
    
    public Guid Id { get; }
    public bool RepetitiveDisconnectionsWasShown { get; }
}
