/*
 * Exposes one read-only string, the path named Log4NetConfigurationPath.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ILoggingConfigurationProvider
    {
        string Log4NetConfigurationPath { get; }
    }
}
