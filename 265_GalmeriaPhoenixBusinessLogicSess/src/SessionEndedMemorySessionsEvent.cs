using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// Usage-logging event raised when a session ends, carrying the memory sessions of that session.
/// </summary>
[DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
[AutoListedUsageLoggingEvent]
sealed public class SessionEndedMemorySessionsEvent : UsageLoggingEventBase
{
    /// <summary>
    /// Takes the array reference from the session data, so later changes to that array are visible
    /// through the event; sessionData must not be null.
    /// </summary>
    public SessionEndedMemorySessionsEvent(SessionData sessionData)
    {
        SessionId = sessionData.SessionId;
        MemorySessions = sessionData.MemorySessions;
    }

    /// <summary>
    /// Anonymized identifier for the fitting session
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Comment = "Anonymized identifier for the fitting session")]
    public string SessionId { get; }

    /// <summary>
    /// Container for anonymized version of memory sessions, i.e. the memory sessions is treated to remove sensitive parts, and contained within here, before transmission.
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Comment = "Container for anonymized version of memory sessions, i.e. the memory sessions is treated to remove sensitive parts, and contained within here, before transmission.")]
    public Sideable<MemorySession>[] MemorySessions { get; }

    /// <summary>
    /// Event version
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Description = "Event version")]
    public override Version EventVersion => new Version(1, 0, 0, 0);
}
