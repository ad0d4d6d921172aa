/*
 * Registers as a UI performance event sink the base UiSensorPerformanceSink, built over the
 * factory exported as "PerformanceSensor" and the measurement configurations from
 * PerformanceMeasurementConfigurationProvider. Enabling and sensor creation come from the base
 * class.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [Export(typeof(IUiPerformanceEventSink), IsSingleton = true)]
    public class PerformanceSensorPerformanceEventSink : UiSensorPerformanceSink
    {
        private readonly Lazy<ILogging<PerformanceAreasLogging>> logger;

        [ImportingConstructor]
        public PerformanceSensorPerformanceEventSink(
            [Instance("PerformanceSensor")]IUiPerformanceSensorFactory performanceSensorFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<PerformanceAreasLogging>> logger = null)
            : base(performanceSensorFactory, PerformanceMeasurementConfigurationProvider.MeasurementConfigurations)
        {
            this.logger = logger;
        }
    }
}
