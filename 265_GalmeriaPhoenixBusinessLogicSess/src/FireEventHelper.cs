/*
 * Turns session-level outcomes into notifications on the fitting engine event broker. Simple
 * events are forwarded with their ids. Structured payloads such as Evteno info and represcription
 * cases are serialized to XML strings first. A new audiogram fans out into audiogram,
 * response-curve and questionnaire change events. Load results are mapped to a validation result
 * and event info, logged, and then reported through `FireSessionDataLoaded`. Every notification is
 * skipped when no broker was injected.
 */
using Phoenix.Serialize;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Office = Galmeria.Phoenix.BusinessLogic.Office;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[Export(typeof(IFireEventHelper), IsSingleton = true)]
internal class FireEventHelper : IFireEventHelper, ILoggable
{
    /// <summary>
    /// Broker receiving all events; the null-conditional calls below tolerate it being absent.
    /// </summary>
    private readonly IFittingEngineEventBroker callback;

    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public FireEventHelper(IFittingEngineEventBroker callback, [Instance(IsOptional = true)] ILogging<FireEventHelper> logging = null)
    {
        this.Logging = logging;
        this.callback = callback;
    }

    public void FireSessionSaved(string fittingSessionId, bool success, string info)
    {
        callback?.SessionSaved(fittingSessionId, success, info);
    }

    public void FireSessionDataCopied(string sourceSessionId, string destinationSessionId)
    {
        callback?.SessionDataCopied(sourceSessionId, destinationSessionId);
    }

    public void FireInstrumentSettingsRequerySuggested(string fittingSessionId)
    {
        callback?.InstrumentSettingsRequerySuggested(fittingSessionId);
    }

    public void FireSessionClosed(string fittingSessionId)
    {
        callback?.SessionClosed(fittingSessionId);
    }

    /// <summary>
    /// Logs the status at warning level, then sends the whole info object serialized as XML along
    /// with its session id.
    /// </summary>
    public void FireEvtenoStatusChanged(EvtenoInfo evtenoInfo)
    {
        this.Log().Warn("Evteno Status {0}", evtenoInfo.EvtenoStatus);
        callback?.EvtenoStatusChanged(evtenoInfo.SessionId, Serialization.ToXmlString(evtenoInfo));
    }

    public void FireSessionDataLoaded(string fittingSessionId, ValidationResult loadResult, string info)
    {
        // The validation result is sent as its enum name string.
        callback?.SessionDataLoaded(fittingSessionId, loadResult.ToString(), info);
    }

    public void FireReprescriptionSuggested(string fittingSessionId, ReprescriptionCase[] represcriptionCases)
    {
        // Wraps the array in a `ReprescriptionCases` container so it serializes as one XML
        // document.
        var represcriptionCasesData = new ReprescriptionCases() { Represcriptions = represcriptionCases };
        callback?.ReprescriptionSuggested(fittingSessionId, Serialization.ToXmlString(represcriptionCasesData));
    }

    public void FireNewAudiogramAvailable(string fittingSessionId)
    {
        if (callback != null)
        {
            // Lists every curve type a new audiogram affects; the same array instance is used for
            // both sides below.
            ChangedResponseCurve[] changedResponseCurve = new[]
            {
                new ChangedResponseCurve { CurveType = CurveType.After },
                new ChangedResponseCurve { CurveType = CurveType.Target },
                new ChangedResponseCurve { CurveType = CurveType.Fastest },
                new ChangedResponseCurve { CurveType = CurveType.Best },
                new ChangedResponseCurve { CurveType = CurveType.Comfortable },
                new ChangedResponseCurve { CurveType = CurveType.Loud },
                new ChangedResponseCurve { CurveType = CurveType.TooLoud },
                new ChangedResponseCurve { CurveType = CurveType.UncomfortLevel },

                new ChangedResponseCurve { CurveType = CurveType.Before },
                new ChangedResponseCurve { CurveType = CurveType.BTCal },
            };

            Sideable<ChangedResponseCurve[]> changedResponses = new Sideable<ChangedResponseCurve[]> { Left = changedResponseCurve, Right = changedResponseCurve };
            // Reports audiogram changes for both sides first, then the response curves, then the
            // questionnaire from its "Root" node.
            this.callback.AudiogramChanged(fittingSessionId, new[] { StrictSide.Left, StrictSide.Right });
            this.callback.ResponseChanged(fittingSessionId, changedResponses);
            this.callback.QuestionnaireChanged(fittingSessionId, "Root");
        }
    }

    /// <summary>
    /// Converts the session data and office session id to strings and delegates to the overload
    /// below; `CallerMemberName` forwards the calling method's name.
    /// </summary>
    public void FireLoadResultSessionData(Galmeria.Phoenix.BusinessLogic.SessionData sessionData, Office.OfficeSessionId? officeSessionId, LoadResult loadResult, [CallerMemberName] string? method = null)
    {
        FireLoadResultSessionData(sessionData.SessionId, officeSessionId.ToString(), loadResult, method);
    }

    public void FireLoadResultSessionData(string fittingSessionId, string? officeSessionIdSerialized, LoadResult loadResult, [CallerMemberName] string? method = null)
    {
        string eventInfo;
        string msg;
        ValidationResult valresult;
        // Maps the load outcome to the event info and the result that are reported. `NoError` and
        // `VersionNotSupported` use fixed `EventInfo` names. `ModelRemoved` passes through
        // `loadResult.Info`. Any other result is reported as `ValidationFailed` with `DataError`.
        switch (loadResult.Result)
        {
            case ValidationResult.NoError:
                eventInfo = EventInfo.NoError.ToString();
                msg = string.Empty;
                valresult = ValidationResult.NoError;
                break;
            case ValidationResult.VersionNotSupported:
                eventInfo = EventInfo.DataVersionNotSupported.ToString();
                msg = $"method: BL SessionData NOT loaded! (fitting) OfficeSessionData version unknown (office session ID: {officeSessionIdSerialized})";
                valresult = ValidationResult.VersionNotSupported;
                break;
            case ValidationResult.ModelRemoved:
                eventInfo = loadResult.Info;
                msg = $"method: BL SessionData NOT loaded! (fitting) OfficeSessionData contains incompatible development model instrument (office session ID: {officeSessionIdSerialized})";
                valresult = ValidationResult.ModelRemoved;
                break;
            default:
                eventInfo = EventInfo.DataError.ToString();
                msg = $"method: BL SessionData NOT loaded! (fitting) OfficeSessionData validation failed (office session ID: {officeSessionIdSerialized})";
                valresult = ValidationResult.ValidationFailed;
                break;
        }

        // Runs for every outcome, so the message is written and `SessionDataLoaded` is fired even
        // on success.
        this.Log().Warn(msg);
        this.FireSessionDataLoaded(fittingSessionId, valresult, eventInfo);
    }

    public void FireChildSafetyApplicable(string fittingSessionId)
    {
        callback?.ChildSafetyApplicable(fittingSessionId);
    }

    public void FirePasswordProtectionActivationChanged(string fittingSessionId)
    {
        callback?.PasswordProtectionActivationChanged(fittingSessionId);
    }

    public void FireTinnitusShapingLevelChanged(string fittingSessionId, TinnitusValidationResult validationResult)
    {
        // Collects the sides whose shaping level changed; for example, only Left changed gives
        // [Left]. No event is fired when neither side changed.
        var resultSides = validationResult.ShapingLevelChanged.SidesWhere(isChanged => isChanged).ToArray();
        if (resultSides.Any())
            callback?.TinnitusShapingLevelChangedOnValidation(fittingSessionId, resultSides);
    }
}
