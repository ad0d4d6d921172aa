using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;

namespace Syrora.OneApp.Lib.Diagnostics.Contracts;

/// <summary>
/// The app's structured logger: message templates with property values, tagged with the calling method.
/// </summary>
public interface IAppLogger
{
    void Debug(string format, object[] propertyValues, [CallerMemberName] string callerMemberName = "");

    void Information(string format, object[] propertyValues, [CallerMemberName] string callerMemberName = "");

    void Warning(string format, object[] propertyValues, [CallerMemberName] string callerMemberName = "");

    void Warning(Exception exception, string format, object[] propertyValues, string callerMemberName = "");

    void Error(string format, object[] propertyValues, [CallerMemberName] string callerMemberName = "");

    void Error(Exception exception, string format, object[] propertyValues, string callerMemberName = "");

    void Fatal(Exception exception, string format, object[] propertyValues, string callerMemberName = "");

    bool IsLevelEnabled(LogLevel level);
}

/// <summary>
/// A logger whose entries carry <typeparamref name="TLoggerContext"/> as their source.
/// </summary>
public interface IAppLogger<TLoggerContext> : IAppLogger
{
}
