/*
 * Exports the singleton UI performance sink, built on UiSensorPerformanceSink with the sensor
 * factory exported as "Godzilla" and the shared measurement configurations.
 */
namespace Galmeria.Phoenix.CommonUI;

[Export(typeof(IUiPerformanceEventSink), IsSingleton = true)]
public class GodzillaPerformanceEventSink : UiSensorPerformanceSink
{
    [ImportingConstructor]
    public GodzillaPerformanceEventSink([Instance("Godzilla")] IUiPerformanceSensorFactory performanceSensorFactory) : base(performanceSensorFactory, PerformanceMeasurementConfigurationProvider.MeasurementConfigurations)
    {
    }
}
