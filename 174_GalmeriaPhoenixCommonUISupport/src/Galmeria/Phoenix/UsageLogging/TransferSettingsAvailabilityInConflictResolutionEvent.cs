/*
 * Logs whether the transfer settings option was available during conflict resolution. The event
 * carries a state value, a free-text message and the parameters of the instruments involved. All
 * of these are stored next to the session id held by UsageLoggingSessionEventBase.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW, Purpose = "Allows to receive data if transfer settings option is available in conflict resolution")]
    public sealed class TransferSettingsAvailabilityInConflictResolutionEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The constructor takes the parameters argument second, but the property order differs.
        /// The argument named loggingInformation ends up in TransferSettingsHIParameters. Nothing
        /// is checked, so any of the three values may be null or default.
        /// </summary>
        public TransferSettingsAvailabilityInConflictResolutionEvent(string sessionId, TransferSettingsHIParameters loggingInformation, TransferSettingsAvailabilityInConflictResolution state, string message) : base(sessionId)
        {
            State = state;
            Message = message;
            TransferSettingsHIParameters = loggingInformation;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string Message { get; }

        [DataDictionary(ValidFrom = "20.2", Purpose = "Allows to receive information specific for TransferSettings usage logging concerning particular Hearing Instruments parameters")]
        public TransferSettingsHIParameters TransferSettingsHIParameters { get; }

        /// <summary>
        /// State is whatever value the caller passed. This class does not derive it from the
        /// parameters or the message.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2", Purpose = "Allows to receive data of the state of TransferSetting option in conflict resolution flow")]
        public TransferSettingsAvailabilityInConflictResolution State { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
