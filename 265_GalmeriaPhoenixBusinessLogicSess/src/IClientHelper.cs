/*
 * Declares the internal contract for client-related work on a SessionData. This covers building
 * session summaries, setting up questionnaires, personalization rules and experience, and
 * age-based checks such as child safety, age group changes and pediatric fitting mode.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using Galmeria.Phoenix.BusinessLogic.ClientEngine;
    // using Galmeria.Phoenix.BusinessLogic.ClientEngineInterface;
    using Galmeria.Phoenix.Composition;
    // using Galmeria.Phoenix.ValueTypes;

    #region Types

    internal interface IClientHelper
    {
        SessionSummary GetEmptySessionSummary(string sessionId);
        /// <summary>
        /// Unlike GetEmptySessionSummary, which needs only an id, this needs the session and its
        /// medium connection.
        /// </summary>
        SessionSummary GetSessionSummary(SessionData session, MediumConnectionSession mediumConnectionSession);
        DateTime GetPasswordPreferencesExpirationDate(SessionData sessionData);
        void InitializeQuestionnaires(SessionData sessionData);
        void CalculatePersonalizationRules(SessionData sessionData, bool recalculate);
        void InitializeExperience(SessionData sessionData);
        /// <summary>
        /// The result depends on the age from the last session and the original gender, besides the
        /// session data.
        /// </summary>
        ReprescriptionCase[] GetLoadedClientReprescriptionCases(SessionData sessionData, int ageFromLastSession, GenderId originalGender);
        int GetDefaultAgeInMonth();
        void TakeSnapshotOfABRCorrectionFromHcpPreferences(SessionData sessionData);
        void TryToEnterPediatricFittingMode(SessionData sessionData);
        /// <summary>
        /// IsChildSafetyApplicable, CheckChildAgeGroupChanged and
        /// CheckIfMeasurementRecdShallBeReevaluated all take ageFromLastSession, so callers must
        /// supply it together with the session.
        /// </summary>
        bool IsChildSafetyApplicable(SessionData sessionData, int ageFromLastSession);
        string GetFactoryHcpPreferences();
        void CheckChildAgeGroupChanged(SessionData sessionData, int ageFromLastSession);
        void CheckIfMeasurementRecdShallBeReevaluated(SessionData sessionData, int ageFromLastSession);
    }
    #endregion
}
