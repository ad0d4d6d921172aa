/*
 * Exports a singleton ISensorManager that defers creating the real SensorManager, and with it the
 * file watcher and file load, until the first query or disposal. Without an injected file name it
 * uses "SensorEnabling.xml".
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using System;
    using Galmeria.Phoenix.Composition;
    using Microsoft.Extensions.Logging;

    [Export(typeof(ISensorManager), IsSingleton = true)]
    public class SensorManagerImplementation : ISensorManager
    {
        bool disposed = false;
        const string SensorFileName = "SensorEnabling.xml";

        Lazy<ISensorManager> SensorManager { get; set; }

        [ImportingConstructor]
        public SensorManagerImplementation(Microsoft.Extensions.Logging.ILoggerFactory loggerFactory, [Instance(IsOptional = true)] string sensorEnablingFileName = null)
        {
            // The logger is created eagerly, so loggerFactory must be supplied.
            var logger = loggerFactory.CreateLogger(nameof(SensorManagerImplementation));
            this.SensorManager = new Lazy<ISensorManager>(() => new SensorManager(logger, sensorEnablingFileName ?? SensorFileName));
        }

        public ISensorEnabling SensorEnabling => this.SensorManager.Value.SensorEnabling;

        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            // Reading Value here means disposing before any query still constructs the manager and
            // its watcher just to dispose them.
            this.SensorManager.Value?.Dispose();
            this.disposed = true;
        }

        public bool IsSensorEnabled(string sensorName)
        {
            return this.SensorManager.Value.IsSensorEnabled(sensorName);
        }
    }
}
