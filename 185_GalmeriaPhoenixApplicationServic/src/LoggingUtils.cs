/*
 * Static lookup tables converting between the application's Level, LogLevel and log4net's Level.
 * Each converter is a plain dictionary indexer, so a value outside the six listed, such as
 * LogLevel.None, throws KeyNotFoundException. The tables are filled once at type initialization
 * and only read afterwards.
 */
using Microsoft.Extensions.Logging;
using Level4Net = log4net.Core.Level;

namespace Galmeria.Phoenix.ApplicationService.LoggingService;

internal static class LoggingUtils
{
    /// <summary>
    /// Holds the same pairs as LevelToLogLevel, so GetLogLevelFromPhoenixLevel and
    /// GetLogLevelFromLevel return the same results.
    /// </summary>
    private static readonly Dictionary<Level, LogLevel>
        PhoenixLevelToLoggingLevel = new()
        {
            { Level.Trace, LogLevel.Trace },
            { Level.Info, LogLevel.Information },
            { Level.Debug, LogLevel.Debug },
            { Level.Warn, LogLevel.Warning },
            { Level.Error, LogLevel.Error },
            { Level.Fatal, LogLevel.Critical }
        };

    /// <summary>
    /// The reverse of LevelToLogLevel. It is used by GetPhoenixLevelFromLevel, which despite its
    /// name takes a LogLevel.
    /// </summary>
    private static readonly Dictionary<LogLevel, Level>
        LoggingLevelToPhoenixLevel = new()
        {
            { LogLevel.Trace, Level.Trace },
            { LogLevel.Information, Level.Info },
            { LogLevel.Debug, Level.Debug },
            { LogLevel.Warning, Level.Warn },
            { LogLevel.Error, Level.Error },
            { LogLevel.Critical, Level.Fatal },
        };

    private static readonly Dictionary<LogLevel, Level4Net>
        LoggingLevelToL4NLevel = new()
        {
            { LogLevel.Trace, Level4Net.Trace },
            { LogLevel.Information, Level4Net.Info },
            { LogLevel.Debug, Level4Net.Debug },
            { LogLevel.Warning, Level4Net.Warn },
            { LogLevel.Error, Level4Net.Error },
            { LogLevel.Critical, Level4Net.Fatal }
        };

    private static readonly Dictionary<Level, Level4Net>
        LevelToL4NLevel = new()
        {
            { Level.Trace, Level4Net.Trace },
            { Level.Info, Level4Net.Info },
            { Level.Debug, Level4Net.Debug },
            { Level.Warn, Level4Net.Warn },
            { Level.Error, Level4Net.Error },
            { Level.Fatal, Level4Net.Fatal }
        };

    /// <summary>
    /// The reverse of LevelToL4NLevel; log4net levels other than these six, such as log4net's All
    /// or Off, have no entry.
    /// </summary>
    private static readonly Dictionary<Level4Net, Level>
        L4NLevelToLevel = new()
        {
            { Level4Net.Trace, Level.Trace },
            { Level4Net.Info, Level.Info },
            { Level4Net.Debug, Level.Debug },
            { Level4Net.Warn, Level.Warn },
            { Level4Net.Error, Level.Error },
            { Level4Net.Fatal, Level.Fatal }
        };

    private static readonly Dictionary<Level, LogLevel>
        LevelToLogLevel = new()
        {
            { Level.Trace, LogLevel.Trace },
            { Level.Info, LogLevel.Information },
            { Level.Debug, LogLevel.Debug },
            { Level.Warn, LogLevel.Warning },
            { Level.Error, LogLevel.Error },
            { Level.Fatal, LogLevel.Critical }
        };

    /// <summary>
    /// An extension method on Level, used by every LogMessage overload in Logging&lt;T&gt; to pick
    /// the ILogger level.
    /// </summary>
    internal static LogLevel GetLogLevelFromLevel(this Level level)
    {
        return LevelToLogLevel[level];
    }

    internal static Level4Net GetL4NLevelFromLevel(Level level)
    {
        return LevelToL4NLevel[level];
    }

    internal static Level GetLevelFromL4NLevel(Level4Net log4NetLevel)
    {
        return L4NLevelToLevel[log4NetLevel];
    }

    internal static LogLevel GetLogLevelFromPhoenixLevel(Level level)
    {
        return PhoenixLevelToLoggingLevel[level];
    }

    internal static Level GetPhoenixLevelFromLevel(LogLevel logLevel)
    {
        return LoggingLevelToPhoenixLevel[logLevel];
    }

    internal static Level4Net GetL4NLevelFromLogLevel(this LogLevel log4NetLevel)
    {
        return LoggingLevelToL4NLevel[log4NetLevel];
    }
}
