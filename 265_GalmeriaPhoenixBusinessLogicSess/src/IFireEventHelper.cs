/*
 * Declares the internal helper that raises session notifications. These cover saving, copying,
 * closing, loading, represcription suggestions, new audiograms, child safety, password protection
 * changes and tinnitus shaping level changes. Most are keyed by a fitting session id; the Evteno
 * status notification carries only an EvtenoInfo.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using System.Runtime.CompilerServices;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
    using Galmeria.Phoenix.Composition;

    internal interface IFireEventHelper
    {
        void FireSessionSaved(string fittingSessionId, bool success, string info);
        void FireSessionDataCopied(string sourceSessionId, string destinationSessionId);
        void FireInstrumentSettingsRequerySuggested(string fittingSessionId);
        void FireSessionClosed(string fittingSessionId);
        void FireEvtenoStatusChanged(EvtenoInfo evtenoInfo);
        /// <summary>
        /// Reports a load through a ValidationResult and info text, separately from the LoadResult
        /// overloads.
        /// </summary>
        void FireSessionDataLoaded(string fittingSessionId, ValidationResult loadResult, string info);
        void FireReprescriptionSuggested(string fittingSessionId, ReprescriptionCase[] represcriptionCases);
        void FireNewAudiogramAvailable(string fittingSessionId);
        /// <summary>
        /// With [CallerMemberName], the compiler fills method with the caller's member name when
        /// the argument is omitted, so callers normally leave it out.
        /// </summary>
        void FireLoadResultSessionData(SessionData sessionData, OfficeSessionId officeSessionId, LoadResult loadResult, [CallerMemberName] string method = null);
        /// <summary>
        /// Overload for callers that hold only strings, with the office session id already
        /// serialized.
        /// </summary>
        void FireLoadResultSessionData(string fittingSessionId, string officeSessionIdSerialized, LoadResult loadResult, [CallerMemberName] string method = null);
        void FireChildSafetyApplicable(string fittingSessionId);
        void FirePasswordProtectionActivationChanged(string fittingSessionId);
        void FireTinnitusShapingLevelChanged(string fittingSessionId, TinnitusValidationResult tinnitusResult);
    }
}
