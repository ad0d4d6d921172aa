using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    /// <summary>
    /// Event raised for an exception the application tracked; only type names and stack traces are
    /// sent, never the messages.
    /// </summary>
    [DataDictionary(Description = "Event raised when the application tracked an exception.", Type = DataDictionaryPurpose.Event, Service = ServiceType.Godzilla, DataSensitivity = Sensitivity.NoPII)]
    [AutoListedUsageLoggingEvent]
    public class ExceptionOccuredEvent : UsageLoggingEventBase
    {
        public ExceptionOccuredEvent(Exception exception)
        {
            Exception = ExceptionContent.Create(exception);
        }

        [DataDictionary(ValidFrom = "20.2")]
        public ExceptionContent Exception { get; }

        // Keep in step with GodzillaEventListProvider.
        [DataDictionary(ValidFrom = "20.2")]
        public override Version EventVersion => new(2, 0, 0, 0);
    }
}
