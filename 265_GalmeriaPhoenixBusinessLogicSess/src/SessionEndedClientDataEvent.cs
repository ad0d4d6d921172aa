/*
 * Usage logging event for the end of a session that carries the session identifier and the client
 * data, both taken from the SessionData when the event is constructed.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// These attributes list the event for automatic usage logging and record its data dictionary
/// metadata.
/// </summary>
[DataDictionary(Service = "Godzilla", Type = "Event", DataSensitivity = Sensitivity.Harmless)]
[AutoListedUsageLoggingEvent]
public sealed class SessionEndedClientDataEvent : UsageLoggingEventBase
{
    public SessionEndedClientDataEvent(SessionData sessionData)
    {
        SessionId = sessionData.SessionId;
        ClientData = sessionData.ClientData;
    }

    [DataDictionary(ValidFrom = "25.1", Comment = "Anonymized identifier for the fitting session")]
    public string SessionId { get; }

    [DataDictionary(ValidFrom = "25.1", Comment = "Container for anonymized version of client data, i.e. the client data is treated to remove sensitive parts, and contained within here, before transmission.")]
    public ClientData ClientData  { get; }

    /// <summary>
    /// A new Version is built on each read, and every read equals 1.0.0.0.
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
