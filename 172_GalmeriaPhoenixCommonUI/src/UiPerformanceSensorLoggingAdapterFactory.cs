/*
 * Creates UI sensors backed by the logging service's performance sensors and reports whether a
 * sensor is enabled. It is exported under the name "PerformanceSensor", the same name the event
 * sink imports its factory by.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [Export("PerformanceSensor", typeof(IUiPerformanceSensorFactory), IsSingleton = true)]
    public class UiPerformanceSensorLoggingAdapterFactory : IUiPerformanceSensorFactory, ILoggable
    {
        private readonly Lazy<ILogging<UiPerformanceSensorLoggingAdapterFactory>> logger;

        [ImportingConstructor]
        public UiPerformanceSensorLoggingAdapterFactory([Instance(IsOptional = true)] Lazy<ILogging<UiPerformanceSensorLoggingAdapterFactory>> logger = null)
        {
            this.logger = logger;
        }

        public ILogging Logging => logger?.Value;

        public bool IsEnabled(string sensorName)
        {
            // Without an injected logger, Logging is null, so every sensor counts as disabled.
            return Logging?.IsPerformanceSensorEnabled(sensorName) ?? false;
        }

        public IUIPerformanceSensor Create(string sensorName, string eventDetails)
        {
            // Each created sensor is wrapped in a new adapter.
            var performanceSensor = this.Log().CreatePerformanceSensor(sensorName, eventDetails);
            return new UiPerformanceSensorLoggingAdapter(performanceSensor);
        }
    }
}
