using System;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Logs;

/// <summary>
/// Exception for when a log of level fatal is received.
/// </summary>
public sealed class AppleWatchException : Exception
{
    /// <summary>
    /// <see cref="AppleWatchException"/> constructor.
    /// </summary>
    /// <param name="message">Message from the log.</param>
    public AppleWatchException(string message) : base (message)
    {
    }
}
