/*
 * Marks an object carrying an ILogging; the Log extension substitutes a dummy when it is null.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ILoggable
    {
        ILogging Logging { get; }
    }
}
