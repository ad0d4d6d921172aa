/*
 * Sets a context string for logging, and ClearContext removes it again.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ILoggingContext
    {
        void SetContext(string context);
        void ClearContext();
    }
}
