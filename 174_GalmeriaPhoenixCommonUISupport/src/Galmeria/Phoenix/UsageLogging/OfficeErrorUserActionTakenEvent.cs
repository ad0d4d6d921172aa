/*
 * Records the action a user took in response to an office error, along with the error and its
 * source. OfficeError and UserAction are fixed at construction, while Source alone has a public
 * setter and can be changed later.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary; 

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class OfficeErrorUserActionTakenEvent : UsageLoggingSessionEventBase
    {
        public OfficeErrorUserActionTakenEvent(string sessionId, string officeError, string userAction, string source) : base(sessionId)
        {
            // All three strings are stored unchanged, without checks.
            OfficeError = officeError;
            UserAction = userAction;
            Source = source;            
        }

        [DataDictionary(ValidFrom = "23.2")]
        public string OfficeError { get; }
        [DataDictionary(ValidFrom = "23.2")]
        public string UserAction { get; }

        [DataDictionary(ValidFrom = "23.2")]
        public string Source { get; set;}

        [DataDictionary(ValidFrom = "23.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0,0);
    }
}
