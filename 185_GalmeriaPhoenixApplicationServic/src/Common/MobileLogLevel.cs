/*
 * Severity values the mobile logger hands to its Log overloads.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService.Common
{
    public enum MobileLogLevel
    {
        Unknown,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
    }
}
