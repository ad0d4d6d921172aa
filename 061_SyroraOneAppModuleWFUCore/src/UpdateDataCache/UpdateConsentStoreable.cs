/*
 * A stored record that maps consent keys to marker values under one id, so a single record carries
 * consent for many serial numbers. The JSON constructor rebuilds it from storage.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.WFU.Core.UpdateDataCache;

public sealed class UpdateConsentStoreable : IStoreable
{
    [JsonConstructor]
    public UpdateConsentStoreable(Guid id, Dictionary<string, string> consentStoredValue)
    {
        Id = id;
        ConsentStoredValues = consentStoredValue;
    }
    public Guid Id { get; }
    public Dictionary<string, string> ConsentStoredValues { get; }
}
