/*
 * Severities rise from Verbose to Fatal; with MinLevel set to None, Logger writes nothing.
 */
namespace GALMERIA.RemoteAssistance.Client.Util
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
        None
    }
}
