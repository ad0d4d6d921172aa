/*
 * Logs a change to smart speaker module data for one side of the instrument. The side is converted
 * to text in the constructor, so the logged value does not keep the StrictSide type.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW, Purpose = "Logs whenever SSM is changed during fitting session")]
    public sealed class SmartSpeakerModuleChangedEvent : UsageLoggingSessionEventBase
    {
        public SmartSpeakerModuleChangedEvent(string sessionId, StrictSide side)
            : base(sessionId)
        {
            // Side holds whatever StrictSide.ToString returns at construction time. A later change
            // to that text output would change what is logged.
            Side = side.ToString();
        }

        [DataDictionary(Description = "Side of the instrument with changed Smart Speaker Module data", ValidFrom = "24.1")]
        public string Side { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Event Version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
