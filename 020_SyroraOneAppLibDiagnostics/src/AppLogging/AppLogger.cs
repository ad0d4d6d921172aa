/*
 * Wraps a Serilog logger tagged with TLoggerContext as its source context behind the app's own
 * logging interface. Each level method first asks IsLevelEnabled, which maps the app's LogLevel to
 * Serilog's level, and returns at once if that level is filtered out. Otherwise it writes the
 * event through PushMethodProperty, which attaches the calling method's name as a "SourceMethod"
 * property. The compiler fills that name in through CallerMemberName, so callers normally pass
 * only the format and the values.
 */
using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

public sealed partial class AppLogger<TLoggerContext> : IAppLogger<TLoggerContext>
{
    public AppLogger()
    {
        // ForContext<TLoggerContext> gives every event from this instance a SourceContext property
        // holding the type's name, which the message template prints as {SourceContext}.
        _serilogLogger = Serilog.Log.ForContext<TLoggerContext>();
    }

    public void Debug(string format, object[] propertyValues, [CallerMemberName] string callerMemberName = "")
    {
        // Checking the level first skips building the closure and pushing the context property for
        // messages that would be dropped anyway.
        if (IsLevelEnabled(Contracts.Enums.LogLevel.Debug))
        {
            PushMethodProperty(() => _serilogLogger.Debug(format, propertyValues), callerMemberName);
        }
    }

    public void Information(string format, object[] propertyValues, [CallerMemberName] string callerMemberName = "")
    {
        if (IsLevelEnabled(Contracts.Enums.LogLevel.Info))
        {
            PushMethodProperty(() => _serilogLogger.Information(format, propertyValues), callerMemberName);
        }
    }

    public void Warning(string format, object[] propertyValues, [CallerMemberName] string callerMemberName = "")
    {
        if (IsLevelEnabled(Contracts.Enums.LogLevel.Warning))
        {
            PushMethodProperty(() => _serilogLogger.Warning(format, propertyValues), callerMemberName);
        }
    }

    public void Warning(Exception exception, string format, object[] propertyValues,
        [CallerMemberName] string callerMemberName = "")
    {
        if (IsLevelEnabled(Contracts.Enums.LogLevel.Warning))
        {
            PushMethodProperty(() => _serilogLogger.Warning(exception, format, propertyValues), callerMemberName);
        }
    }

    public void Error(string format, object[] propertyValues, [CallerMemberName] string callerMemberName = "")
    {
        if (IsLevelEnabled(Contracts.Enums.LogLevel.Error))
        {
            PushMethodProperty(() => _serilogLogger.Error(format, propertyValues), callerMemberName);
        }
    }

    public void Error(Exception exception, string format, object[] propertyValues,
        [CallerMemberName] string callerMemberName = "")
    {
        if (IsLevelEnabled(Contracts.Enums.LogLevel.Error))
        {
            PushMethodProperty(() => _serilogLogger.Error(exception, format, propertyValues), callerMemberName);
        }
    }

    public void Fatal(Exception exception, string format, object[] propertyValues,
        [CallerMemberName] string callerMemberName = "")
    {
        if (IsLevelEnabled(Contracts.Enums.LogLevel.Fatal))
        {
            PushMethodProperty(() => _serilogLogger.Fatal(exception, format, propertyValues), callerMemberName);
        }
    }

    public bool IsLevelEnabled(Contracts.Enums.LogLevel level)
    {
        // Any LogLevel value the mapping does not cover throws NotSupportedException here, so the
        // level methods throw it too.
        return _serilogLogger.IsEnabled(level.ToSerilogLogEventLevel());
    }

    private static void PushMethodProperty(Action loggingAction, string methodName)
    {
        // The pushed property applies only to events written while the using block is open;
        // disposing it removes the property, so later events from other methods do not inherit
        // this method's name.
        using (Serilog.Context.LogContext.PushProperty("SourceMethod", methodName))
        {
            loggingAction.Invoke();
        }
    }
}
