/*
 * A sensor factory exported as a singleton under the name "Godzilla". It supports only the sensor
 * names in a fixed map. IsEnabled checks membership in that map. Create translates the name to an
 * ActionType, asks the injected factory for a sensor, and wraps it in an adapter that keeps the
 * original name.
 */
using System.Collections.Concurrent;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using ActionType = Galmeria.Phoenix.ApplicationService.UsageLoggingService.ActionType;

namespace Galmeria.Phoenix.CommonUI;

[Export("Godzilla", typeof(IUiPerformanceSensorFactory), IsSingleton = true)]
public class UiPerformanceSensorGodzillaAdapterFactory : IUiPerformanceSensorFactory
{
    private readonly IPerformanceGodzillaSensorFactory godzillaSensorFactory;

    [ImportingConstructor]
    public UiPerformanceSensorGodzillaAdapterFactory(IPerformanceGodzillaSensorFactory godzillaSensorFactory)
    {
        this.godzillaSensorFactory = godzillaSensorFactory;
    }

    public bool IsEnabled(string sensorName)
    {
        // Matching is exact and case-sensitive. A null name throws ArgumentNullException.
        return SensorNameToActionType.ContainsKey(sensorName);
    }

    public IUIPerformanceSensor Create(string sensorName, string eventDetails)
    {
        // An unknown name throws before any sensor is created. Callers can call IsEnabled first to
        // avoid this.
        if (!SensorNameToActionType.TryGetValue(sensorName, out var actionType))
        {
            throw new ArgumentException($"No Action type is defined for Godzilla {sensorName}");
        }

        // Example: "UIPerformance:ActivateView" maps to ActionType.UI_ActivateView, and the event
        // details are passed through unchanged.
        var godzillaSensor = godzillaSensorFactory.CreatePerformanceGodzillaSensor(actionType, eventDetails);
        return new UiPerformanceSensorGodzillaAdapter(godzillaSensor, sensorName);
    }

    /// <summary>
    /// A static map shared by all instances and only ever read after initialization. Adding a
    /// supported sensor means adding an entry here.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ActionType> SensorNameToActionType = 
       new ConcurrentDictionary<string, ActionType>()
        {
            ["BusinessPerformanceAreas:ChangingStep"] = ActionType.ChangingStep,
            ["BusinessPerformanceAreas:ChangingTool"] = ActionType.ChangingTool,
            ["BusinessPerformanceAreas:Detection"] = ActionType.Detection,
            ["BusinessPerformanceAreas:ConnectFlow"] = ActionType.ConnectFlow,

            ["UIPerformance:ActivateView"] = ActionType.UI_ActivateView,
            ["UIPerformance:RemoveViewFromRegion"] = ActionType.UI_RemoveViewFromRegion,
            ["UIPerformance:ConflatedRenderView"] = ActionType.UI_ConflatedRenderView,
            ["UIPerformance:DetailedSaveFittingSession"] = ActionType.DetailedSaveFittingSession
        };
}
