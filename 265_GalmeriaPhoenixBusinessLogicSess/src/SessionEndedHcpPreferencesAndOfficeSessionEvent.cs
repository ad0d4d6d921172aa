/*
 * Usage logging event for the end of a session that carries the session identifier, the HCP
 * preferences and the office session, all taken from the SessionData when the event is built. The
 * properties are get-only, so the event keeps the references it received at construction.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[DataDictionary(Service = "Godzilla", Type = "Event", DataSensitivity = Sensitivity.Harmless)]
[AutoListedUsageLoggingEvent]
public sealed class SessionEndedHcpPreferencesAndOfficeSessionEvent : UsageLoggingEventBase
{
    /// <summary>
    /// sessionData must be non-null, but null preferences or a null office session are simply
    /// stored as null.
    /// </summary>
    public SessionEndedHcpPreferencesAndOfficeSessionEvent(SessionData sessionData)
    {
        SessionId = sessionData.SessionId;
        HcpPreferences = sessionData.HcpPreferences;
        OfficeSession = sessionData.OfficeSession;
    }

    [DataDictionary(ValidFrom = "25.1", Comment = "Anonymized identifier for the fitting session")]
    public string SessionId { get; }

    [DataDictionary(ValidFrom = "25.1", Comment = "Container for anonymized version of Hcp preferences, i.e. the Hcp preferences is treated to remove sensitive parts, and contained within here, before transmission.")]
    public HcpPreferenceData HcpPreferences  { get; }

    [DataDictionary(ValidFrom = "25.1", Comment = "Container for anonymized version of office session, i.e. the office session is treated to remove sensitive parts, and contained within here, before transmission.")]
    public OfficeSession OfficeSession { get; }

    /// <summary>
    /// Built anew on each read, and every read equals 1.0.0.0.
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
