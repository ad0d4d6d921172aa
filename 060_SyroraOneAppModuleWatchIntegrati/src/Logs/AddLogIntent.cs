using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;
using Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Logs;

/// <summary>
/// Intent that carries a string to be added to the log from the watch.
/// </summary>
public sealed class AddLogIntent : WatchIntentBase
{
    /// <summary>
    /// <see cref="AddLogIntent"/> constructor.
    /// </summary>
    /// <param name="timestamp">Time of when this intent was created, provided by 
    /// the <see cref="WatchIntentBase"/> base class.</param>
    /// <param name="message">Messages to be logged.</param>
    /// <param name="level">Log level, looked at when logging on this side.</param>
    public AddLogIntent(DateTime timestamp, string message, LogLevel level)
        : base(timestamp)
    {
        // The level is passed from the watch as it is, and the handler ignores any value it has no
        // case for.
        Message = message;
        Level = level;
    }

    /// <summary>
    /// Messages to be logged.
    /// </summary>
    [JsonPropertyName("message")]
    public string Message { get; }

    /// <summary>
    /// Log level, looked at when logging on this side.
    /// </summary>
    [JsonPropertyName("level")]
    public LogLevel Level { get; }
}
