namespace Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;

/// <summary>
/// The app's log levels; the configured minimum level is parsed from these names.
/// </summary>
public enum LogLevel
{
    Notice,
    Debug,
    Info,
    Information = Info,
    Warning,
    Error,
    Fatal
}
