/*
 * Logs a switch to a named tool within a session, with the tool name stored as a plain string.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public sealed class ToolChangedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The tool name is stored without any check, so an empty or null name is logged as is.
        /// </summary>
        public ToolChangedEvent(string sessionId, string toolName) : base(sessionId)
        {
            ToolName = toolName;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string ToolName { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
