/*
 * Anonymous-data analytics event describing one measured app action: its action type, total
 * duration in milliseconds and its intermediate steps. The values are stored once in the
 * constructor and exposed read-only. ApplicationPerformanceEventValidator reads ActionType to
 * decide whether the event passes its blacklist.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.MobileDevice.Models;

[GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "App performance monitoring")]
internal sealed class ApplicationPerformanceEvent : AnonymousDataEvent
{
    /// <summary>
    /// Stores the values as given with no validation. Steps keeps the caller's array reference, so
    /// later changes to that array show through the property.
    /// </summary>
    public ApplicationPerformanceEvent(IAnonymousConsentDefinition consentDefinition, string actionType, double elapsedMilliseconds, PerformanceStep[] steps) :
        base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.ApplicationPerformance, consentDefinition)
    {
        ActionType = actionType;
        ElapsedMilliseconds = elapsedMilliseconds;
        Steps = steps;
    }

    public override Version EventVersion => new Version(1, 1, 0, 0);

    [GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "Type of action", Comment = "e.g.: \"UX.ApplicationStart.Cold\"")]
    public string ActionType { get; }

    [GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "Obligatory field  which stores duration of given action described in the filed \"ActionType\"", Comment = "e.g. 1200")]
    public double ElapsedMilliseconds { get; }

    [GodzillaDataDictionary(ValidFrom = "23H1+", DataSensitivity = Sensitivity.None, Purpose = "Intermediate actions important from analysis point of view", Comment = "Each step describe application execution mode in timely manner")]
    public PerformanceStep[] Steps { get; }
}
