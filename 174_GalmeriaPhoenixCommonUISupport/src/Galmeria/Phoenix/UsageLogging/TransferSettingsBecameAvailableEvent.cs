/*
 * Logs that transfer settings became available. It records the parameters of the source and target
 * instruments in one object, next to the session id held by UsageLoggingSessionEventBase.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public sealed class TransferSettingsBecameAvailableEvent : UsageLoggingSessionEventBase
    {
        public TransferSettingsBecameAvailableEvent(string sessionId, SourceAndTargetInstrumentParameters sourceAndTargetInstrumentParameters)
            : base(sessionId)
        {
            // The parameters object is stored by reference and not checked, so a null value is
            // logged as null. Any changes the caller later makes to a mutable object are visible
            // here.
            SourceAndTargetInstrumentParameters = sourceAndTargetInstrumentParameters;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public SourceAndTargetInstrumentParameters SourceAndTargetInstrumentParameters { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
