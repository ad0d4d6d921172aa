/*
 * Bridges the login wrapper's logger interface to the application's static Logger. Wrapper
 * messages are sent on with their level translated, and the wrapper's minimum level is read from
 * Logger.MinLevel. The two enum translations are one-to-one, so a level keeps its name in both
 * directions.
 */
using System;
using GALMERIA.RemoteAssistance.Client.Util;
using LogLevel = GALMERIA.RemoteAssistance.Client.Util.LogLevel;
using ILogger = Galmeria.UserAccountLoginWrapper.ILogger;
using WrapperLogLevel = Galmeria.UserAccountLoginWrapper.LogLevel;

namespace Galmeria.RemoteAssistance.IdentityClient.Auth;

internal class LoggerAdapter : ILogger
{
    /// <summary>
    /// Evaluated on each read, so a change to Logger.MinLevel takes effect at once.
    /// </summary>
    public WrapperLogLevel MinLevel => ConvertLogLevel(Logger.MinLevel);

    public void Log(WrapperLogLevel logLevel, string message)
    {
        Logger.Log(ConvertLogLevel(logLevel), message);
    }

    private LogLevel ConvertLogLevel(WrapperLogLevel logLevel)
    {
        // Maps each wrapper level to the application level of the same name; a value outside the
        // listed members throws ArgumentOutOfRangeException.
        return logLevel switch
        {
            WrapperLogLevel.Verbose => LogLevel.Verbose,
            WrapperLogLevel.Debug => LogLevel.Debug,
            WrapperLogLevel.Info => LogLevel.Info,
            WrapperLogLevel.Warning => LogLevel.Warning,
            WrapperLogLevel.Error => LogLevel.Error,
            WrapperLogLevel.Fatal => LogLevel.Fatal,
            WrapperLogLevel.None => LogLevel.None,
            _ => throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null)
        };
    }

    private WrapperLogLevel ConvertLogLevel(LogLevel logLevel)
    {
        // The inverse of the mapping above, also throwing on an unlisted value.
        return logLevel switch
        {
            LogLevel.Verbose => WrapperLogLevel.Verbose,
            LogLevel.Debug => WrapperLogLevel.Debug,
            LogLevel.Info => WrapperLogLevel.Info,
            LogLevel.Warning => WrapperLogLevel.Warning,
            LogLevel.Error => WrapperLogLevel.Error,
            LogLevel.Fatal => WrapperLogLevel.Fatal,
            LogLevel.None => WrapperLogLevel.None,
            _ => throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null)
        };
    }
}
