/*
 * Logs a change of the selected family. It keeps the new and the previous family names, plus a
 * status snapshot of the left and right instruments taken before the change. Each status is a
 * HearingInstrumentStatus holding two nullable flags. Callers build those status objects first and
 * pass them in, and the event keeps the references.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public sealed class SelectFamilyCommandInvokedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// All four values are stored without checks. Either status reference may be null, and each
        /// side is logged independently of the other.
        /// </summary>
        public SelectFamilyCommandInvokedEvent(string sessionId, string family, string previousFamily, HearingInstrumentStatus previousLeftInstrumentStatus, HearingInstrumentStatus previousRightInstrumentStatus)
            : base(sessionId)
        {
            Family = family;
            PreviousFamily = previousFamily;
            PreviousLeftInstrumentStatus = previousLeftInstrumentStatus;
            PreviousRightInstrumentStatus = previousRightInstrumentStatus;
        }

        [DataDictionary(ValidFrom = "20.2", Comment = "Name of HI HW family")]
        public string Family { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Previously selected family")]
        public string PreviousFamily { get; }

        /// <summary>
        /// Both previous-status properties return the objects given to the constructor. Because
        /// HearingInstrumentStatus has only getters, those objects cannot be changed after they are
        /// built.
        /// </summary>
        [DataDictionary(ValidFrom = "24.1", Description = "Status of the left instrument when HCP invokes a command to change selected family")]
        public HearingInstrumentStatus PreviousLeftInstrumentStatus { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Status of the right instrument when HCP invokes a command to change selected family")]
        public HearingInstrumentStatus PreviousRightInstrumentStatus { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 1, 0, 0);
    }

    /// <summary>
    /// Immutable pair of flags describing one instrument. Each flag has three states: true, false,
    /// or null when the caller passes no value.
    /// </summary>
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Data, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public sealed class HearingInstrumentStatus
    {
        /// <summary>
        /// Null is a valid argument for either flag and is stored as is; nothing is inferred from
        /// the other flag.
        /// </summary>
        public HearingInstrumentStatus(bool? isConnected, bool? isDemoFlex)
        {
            IsConnected = isConnected;
            IsDemoFlex = isDemoFlex;
        }

        [DataDictionary(ValidFrom = "24.1", Description = "Whether instrument is connected when HCP tries to change family.")]
        public bool? IsConnected { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Whether hearing instrument is a DemoFlex instrument.")]
        public bool? IsDemoFlex { get; }
    }
}
