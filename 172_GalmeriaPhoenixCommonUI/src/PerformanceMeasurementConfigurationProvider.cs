using System.Collections.Generic;
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The dispatcher priorities a dispatcher-based sensor is measured at, each with the suffix its
    /// sensor and event names carry. One variant: the dispatcher's default priority (Module.BeginInvoke's),
    /// under the plain names the sensor factories know (e.g. "BusinessPerformanceAreas:ChangingStep").
    /// </summary>
    public static class PerformanceMeasurementConfigurationProvider
    {
        public static IReadOnlyDictionary<DispatcherPriority, string> DispatcherVariants { get; } =
            new Dictionary<DispatcherPriority, string>
            {
                [DispatcherPriority.Normal] = string.Empty
            };

        // The measurements the performance sinks run between two events; no caller names any.
        public static IReadOnlyCollection<PerformanceMeasurementConfiguration> MeasurementConfigurations { get; } =
            new PerformanceMeasurementConfiguration[0];

        public static string GetDispatcherCategoryModifiedName(string name, DispatcherPriority dispatcherPriority) =>
            name + DispatcherVariants[dispatcherPriority];
    }
}
