/*
 * Defines an anonymous event that reports a communication error with a hearing instrument. The
 * constructor passes the side, the fixed HiCommunicationError event name and the consent
 * definition to the AnonymousHiEvent base. It stores the error id, info message and recoverability
 * in read-only properties. The attributes tag the class and each property for the data dictionary
 * as app performance monitoring data.
 */
using Galmeria.DataDriven.Analytics.Base;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Connectivity.Models;

[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
    Purpose = "App performance monitoring",
    ValidFrom = "23H1"
)]
internal sealed class HiCommunicationErrorEvent : AnonymousHiEvent
{
    /// <summary>
    /// Side is nullable and is passed to the base unchanged. The event name is fixed in the base
    /// call, so callers cannot choose it.
    /// </summary>
    public HiCommunicationErrorEvent(
        IAnonymousConsentDefinition consentDefinition,
        Side? side,
        string errorId,
        string infoMessage,
        bool isRecoverable
    ) : base(side, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.HiCommunicationError, consentDefinition)
    {
        // The error id is exposed as Reason. The values listed in the attribute below only
        // document it, because the string is stored without any check.
        Reason = errorId;
        InfoMessage = infoMessage;
        Recoverable = isRecoverable;
    }

    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Comment = "{ \"GattDisconnectedByHearingAid\" | \"GattUndefinedDisconnectError\" | \"GattConnectionTimeout\" | \"GattConnectionFailed\" | \"GattOperationTimeout\" | \"Unknown\" }",
        Purpose = "Type of reason, equals ErrorID wich we receive from HAL",
        ValidFrom = "23H1"
    )]
    public string Reason { get; }

    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Purpose = "Additional error descriptive information wich we receive from HAL",
        ValidFrom = "23H1"
    )]
    public string InfoMessage { get; }

    [GodzillaDataDictionary(
        DataSensitivity = Sensitivity.GodzillaLabelCategory.AppPerformanceMonitoring,
        Purpose = "Additional information if we can recover connection to HI",
        ValidFrom = "23H1"
    )]
    public bool Recoverable { get; }
}
