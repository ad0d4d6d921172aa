/*
 * Six log severities; each takes its default value in declared order, so Trace is 0 and Fatal 5.
 */
namespace Syrora.MpHal.LoggingInterface
{
    public enum Level
    {
        Trace,
        Info,
        Debug,
        Warn,
        Error,
        Fatal
    }
}
