/*
 * Singleton export that builds performance sensors, all sharing one usage-logging service and one
 * disabled flag. The flag is read from the PerformanceGodzillaSensorsDisabled app setting only
 * when the first sensor is created, then reused for the factory's lifetime, so later changes to
 * the setting don't reach this instance.
 */
using System.Configuration;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Utilities;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    [Export(typeof(IPerformanceGodzillaSensorFactory), IsSingleton = true)]
    public class PerformanceGodzillaSensorFactory : IPerformanceGodzillaSensorFactory
    {
        private readonly IApplicationUsageLogging usageLogging;

        private const string PerformanceGodzillaSensorDisabledKey = "PerformanceGodzillaSensorsDisabled";
        private readonly Lazy<bool> performanceSensorDisabledStatus = new(() => CheckIfPerformanceGodzillaSensorIsDisabled());

        [ImportingConstructor]
        public PerformanceGodzillaSensorFactory(IApplicationUsageLogging usageLogging)
        {
            this.usageLogging = usageLogging;
        }

        public IPerformanceGodzillaSensor CreatePerformanceGodzillaSensor(ActionType actionType, string sensorName)
        {
            return new PerformanceGodzillaSensor(usageLogging, actionType, sensorName, performanceSensorDisabledStatus.Value);
        }

        private static bool CheckIfPerformanceGodzillaSensorIsDisabled()
        {
            // A missing key, or a value bool.TryParse rejects such as "yes", falls through to
            // false, so sensors stay enabled.
            if (bool.TryParse(ConfigurationManager.AppSettings[PerformanceGodzillaSensorDisabledKey], out var result))
            {
                return result;
            }

            return false;
        }
    }
}
