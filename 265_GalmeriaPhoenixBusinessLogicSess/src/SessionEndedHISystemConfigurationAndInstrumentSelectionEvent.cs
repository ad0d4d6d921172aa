using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// Usage-logging event raised when a session ends, carrying the HI system configuration and the
/// instrument selection of that session.
/// </summary>
[DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
[AutoListedUsageLoggingEvent]
sealed public class SessionEndedHISystemConfigurationAndInstrumentSelectionEvent : UsageLoggingEventBase
{
    /// <summary>
    /// Copies references from the session data at construction, so the event reflects the values at
    /// the moment the session ended; sessionData must not be null.
    /// </summary>
    public SessionEndedHISystemConfigurationAndInstrumentSelectionEvent(SessionData sessionData)
    {
        SessionId = sessionData.SessionId;
        HISystemConfiguration = sessionData.HISystemConfiguration;
        InstrumentSelection = sessionData.InstrumentSelection;
    }

    /// <summary>
    /// Anonymized identifier for the fitting session
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Comment = "Anonymized identifier for the fitting session")]
    public string SessionId { get; }

    /// <summary>
    /// Container for anonymized version of HI system configuration, i.e. the HI system configuration is treated to remove sensitive parts, and contained within here, before transmission.
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Comment = "Container for anonymized version of HI system configuration, i.e. the HI system configuration is treated to remove sensitive parts, and contained within here, before transmission.")]
    public SystemProdRegs HISystemConfiguration { get; }

    /// <summary>
    /// Container for anonymized version of instrument selection, i.e. the instrument selection is treated to remove sensitive parts, and contained within here, before transmission.
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Comment = "Container for anonymized version of instrument selection, i.e. the instrument selection is treated to remove sensitive parts, and contained within here, before transmission.")]
    public Sideable<InstrumentSelectionData> InstrumentSelection { get; }

    /// <summary>
    /// Event version
    /// </summary>
    [DataDictionary(ValidFrom = "25.1", Description = "Event version")]
    public override Version EventVersion => new Version(1, 0, 0, 0);
}
