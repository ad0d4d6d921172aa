/*
 * An abstract base for usage-logging events tied to a fitting session. Derived events pass the
 * session id to the constructor, and it is exposed unchanged as a read-only property.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [PhoenixDevelop]
    [DataDictionary(Type = TypeValues.Event, DataSensitivity = Sensitivity.NonSensitiveData, Service = "Godzilla", ValidFrom = "20.2")]
    public abstract class UsageLoggingSessionEventBase : UsageLoggingEventBase
    {
        protected UsageLoggingSessionEventBase(string sessionId)
        {
            this.SessionId = sessionId;
        }

        [DataDictionary(ValidFrom = "20.2", Comment = "Anonymized identifier for the fitting session")]
        public string SessionId { get; }
    }
}
