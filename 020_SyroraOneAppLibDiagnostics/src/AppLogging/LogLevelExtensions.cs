/*
 * Maps the app's LogLevel values to Serilog's LogEventLevel, used for both level checks and the
 * configured minimum level.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

public static class LogLevelExtensions
{
    // Convert UnifiedLogging logLevel to Serilog logEventLevel
    public static Serilog.Events.LogEventLevel ToSerilogLogEventLevel(this LogLevel logLevel)
    {
        // Notice is the only value mapped to Verbose, Serilog's lowest level; any value not
        // listed, such as an undefined cast integer, throws NotSupportedException.
        return logLevel switch
        {
            LogLevel.Debug => Serilog.Events.LogEventLevel.Debug,
            LogLevel.Info => Serilog.Events.LogEventLevel.Information,
            LogLevel.Warning => Serilog.Events.LogEventLevel.Warning,
            LogLevel.Error => Serilog.Events.LogEventLevel.Error,
            LogLevel.Fatal => Serilog.Events.LogEventLevel.Fatal,
            LogLevel.Notice => Serilog.Events.LogEventLevel.Verbose,
            _ => throw new NotSupportedException(logLevel.ToString()),
        };
    }
}
