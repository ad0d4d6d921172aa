/*
 * Records a failed transfer-settings precondition check by holding the validation status that was
 * returned.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class PreconditionValidationFailedEvent : UsageLoggingSessionEventBase
    {
        public PreconditionValidationFailedEvent(string sessionId, TransferSettingsValidationStatus validationStatus) : base(sessionId)
        {
            ValidationStatus = validationStatus;
        }

        /// <summary>
        /// StringEnumConverter makes Json.NET write the status as its enum member name rather than
        /// its number, so renaming a member changes what is serialized for this property.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TransferSettingsValidationStatus ValidationStatus { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
