/*
 * Logs a change to real ear data, with the left input, the right input and a source, all as
 * strings. Unlike the other events here, it also overrides EventName, pinning the logged name to a
 * fixed text.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = DataDictionaryValues.DataDictionaryClasses.Event, Service = DataDictionaryValues.Services.Godzilla, DataSensitivity = DataDictionaryValues.Sensitivity.LOW)]
    public sealed class RealEarDataChangedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The three strings are stored unchanged, with no null or format check, so the caller
        /// decides their content.
        /// </summary>
        public RealEarDataChangedEvent(string sessionId, string leftInput, string rightInput, string source) : base(sessionId)
        {
            LeftInput = leftInput;
            RightInput = rightInput;
            Source = source;
        }

        [DataDictionary(ValidFrom = "21.2")]
        public string LeftInput { get; }

        [DataDictionary(ValidFrom = "21.2")]
        public string RightInput  { get; }

        [DataDictionary(ValidFrom = "21.2")]
        public string Source { get; }

        /// <summary>
        /// The name is a literal equal to this class's namespace and type name, so renaming or
        /// moving the class leaves the logged name as it is.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public override string EventName => "Galmeria.Phoenix.UsageLogging.RealEarDataChangedEvent";

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
