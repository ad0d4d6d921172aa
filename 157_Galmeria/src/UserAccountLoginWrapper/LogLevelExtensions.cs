/*
 * Translates between the wrapper's log levels and MSAL's log levels. The mapping is not
 * one-to-one, so a level can change on a round trip: Debug becomes MSAL Warning, which comes back
 * as Warning.
 */
using System;
using MsalLogLevel = Microsoft.Identity.Client.LogLevel;

namespace Galmeria.UserAccountLoginWrapper;

internal static class LogLevelExtensions
{
    /// <summary>
    /// Debug and Info become Warning, and Fatal and None become Error; an unlisted value throws.
    /// </summary>
    public static MsalLogLevel ToMsalLogLevel(this LogLevel level)
    {
        return level switch
        {
            LogLevel.Verbose => MsalLogLevel.Verbose,
            LogLevel.Debug => MsalLogLevel.Warning,
            LogLevel.Info => MsalLogLevel.Warning,
            LogLevel.Warning => MsalLogLevel.Warning,
            LogLevel.Error => MsalLogLevel.Error,
            LogLevel.Fatal => MsalLogLevel.Error,
            LogLevel.None => MsalLogLevel.Error,
            _ => throw new Exception()
        };
    }

    /// <summary>
    /// MSAL Always and Info both become Verbose; an unlisted value throws.
    /// </summary>
    public static LogLevel ToLogLevel(this MsalLogLevel level)
    {
        return level switch
        {
            MsalLogLevel.Always => LogLevel.Verbose,
            MsalLogLevel.Error => LogLevel.Error,
            MsalLogLevel.Warning => LogLevel.Warning,
            MsalLogLevel.Info => LogLevel.Verbose,
            MsalLogLevel.Verbose => LogLevel.Verbose,
            _ => throw new Exception()
        };
    }
}
