/*
 * Immutable record that holds a notification frequency under an id, in the shape the repository
 * stores.
 */
using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.RepetitiveDisconnectionsNotification;

namespace Syrora.OneApp.Lib.Storage.RepetitiveDisconnectionsNotification;

public sealed class RepetitiveDisconnectionsNotificationFrequencyStoreable : IStoreable
{
    /// <summary>
    /// JsonConstructor lets System.Text.Json rebuild the get-only properties by matching these
    /// parameter names to them.
    /// </summary>
    [JsonConstructor]
    public RepetitiveDisconnectionsNotificationFrequencyStoreable(Guid id,
        RepetitiveDisconnectionsNotificationFrequency repetitiveDisconnectionsNotificationFrequency)
    {
        Id = id;
        RepetitiveDisconnectionsNotificationFrequency = repetitiveDisconnectionsNotificationFrequency;
    }

    public Guid Id { get; }
    public RepetitiveDisconnectionsNotificationFrequency RepetitiveDisconnectionsNotificationFrequency { get; }
}
