/*
 * Contract for a component that writes its usage-logging events once logging is ready, given an
 * events factory and the logging service.
 */
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging
{
  public interface ILogEventsOnUsageLoggingReady
  {
    void LogEvents(IUsageLoggingEventsFactory eventsFactory, IApplicationUsageLogging usageLogging);
  }
}
