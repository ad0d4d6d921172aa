/*
 * Defines an anonymous analytics event for the end of a detection process. It turns a boolean
 * outcome into a result value and stores the elapsed time. The event name and the consent
 * definition go to the AnonymousDataEvent base.
 */
using System;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Connectivity.Models;

[GodzillaDataDictionary(
    Purpose = "App performance monitoring",
    ValidFrom = "23H1",
    DataSensitivity = Sensitivity.No)]
internal sealed class DetectionProcessCompletedEvent(
    IAnonymousConsentDefinition consentDefinition,
    bool processResult, TimeSpan duration
)
    : AnonymousDataEvent(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.DetectionProcessCompleted, consentDefinition)
{
    /// <summary>
    /// A true processResult maps to Success and false maps to Failed, so this event never holds any
    /// other result value.
    /// </summary>
    [GodzillaDataDictionary(
        Purpose = "Success - at least one compatible HI is detected,\nFailed - no any compatible HI detected",
        ValidFrom = "23H1",
        DataSensitivity = Sensitivity.No)]
    public GodzillaProcessResult Result { get; } =
        processResult ? GodzillaProcessResult.Success : GodzillaProcessResult.Failed;

    /// <summary>
    /// Same rounding as the connection event: TotalSeconds rounded to three decimals, so 2.71849 s
    /// becomes 2.718.
    /// </summary>
    [GodzillaDataDictionary(
        Purpose = "Duration of connection process",
        Comment = "e.g.: 5.02345",
        ValidFrom = "23H1",
        DataSensitivity = Sensitivity.No)]
    public double Duration { get; } = Math.Round(duration.TotalSeconds, 3);
}
