/*
 * A singleton that answers performance-sensor enabled checks through a SensorManager. The manager
 * is built lazily on first use from the given enabling file name, or
 * "PerformanceSensorEnabling.xml" when none is supplied.
 */
using Galmeria.Phoenix.Composition;
using Microsoft.Extensions.Logging;

namespace Galmeria.Phoenix.ApplicationService.LoggingService;

[Export(typeof(IPerformanceSensorManager), IsSingleton = true)]
public class PerformanceSensorManagerImplementation : IPerformanceSensorManager
{
    private bool disposed;

    private const string SensorFileName = "PerformanceSensorEnabling.xml";

    private Lazy<ISensorManager> SensorManager { get; set; }

    ///<inheritdoc />
    public ISensorEnabling SensorEnabling => SensorManager.Value.SensorEnabling;

    [ImportingConstructor]
    public PerformanceSensorManagerImplementation(
        Microsoft.Extensions.Logging.ILoggerFactory loggerFactory,
        [Instance(IsOptional = true)] string performanceSensorEnablingFileName)
    {
        var logger = loggerFactory.CreateLogger("PerformanceSensorManagerImplementation");
        SensorManager = new Lazy<ISensorManager>(()=> new SensorManager(logger, performanceSensorEnablingFileName ?? SensorFileName, null, null));
    }

    public void Dispose()
    {
        if (disposed)
            return;
        // Reading Value here creates the manager if no query has run yet. The disposed flag makes
        // repeat calls do nothing.
        SensorManager.Value?.Dispose();
        disposed = true;
    }

    public bool IsSensorEnabled(string sensorName)
    {
        return SensorManager.Value.IsSensorEnabled(sensorName);
    }
}
