/*
 * Base for watch intents read from JSON, holding the timestamp every intent carries under the key
 * timestamp.
 */
using System;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public abstract class WatchIntentBase
{
    [JsonPropertyName("timestamp")]
    public DateTime Timestamp { get; }

    protected WatchIntentBase(DateTime timestamp)
    {
        Timestamp = timestamp;
    }
}
