using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// Usage-logging event recording where a session save was requested to go, together with the
/// session identifier.
/// </summary>
[DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
[AutoListedUsageLoggingEvent]
sealed public class SessionSavingRequestEvent : UsageLoggingEventBase
{
    /// <summary>
    /// The targets are passed in separately because the session data itself does not hold the save
    /// destination.
    /// </summary>
    public SessionSavingRequestEvent(SessionData sessionData, SessionSavingRequestTargets sessionSavingRequestTargets)
    {
        SessionId = sessionData.SessionId;
        SavingTargets = sessionSavingRequestTargets;
    }

    /// <summary>
    /// Anonymized identifier for the fitting session
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Comment = "Anonymized identifier for the fitting session")]
    public string SessionId { get; }

    /// <summary>
    /// Stores the information whether a session is being stored to HI or DB
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Comment = "Stores the information whether a session is being stored to HI or DB")]
    public SessionSavingRequestTargets SavingTargets { get; }

    /// <summary>
    /// Event version
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Description = "Event version")]
    public override Version EventVersion => new Version(1, 0, 0, 0);
}
