using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>
    /// Represents the UsageLoggingEvent for AfterTransferActionInvoked
    /// <see cref="TransferSettingsManagerInterface.AfterTransfer"/> event. Will be fired after a transfer of HI parameters.
    /// Event will log App Version, Clone Id, HI Parameters of HI read/fit, Fitting type of successfully loaded
    /// session and HI Parameters of newly fitted HI.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.ApplicationService.UsageLoggingService.UsageLoggingEventBase" />
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public sealed class AfterTransferActionInvokedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AfterTransferActionInvokedEvent"/> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="transferSettingsGain">The transfer settings Gain</param>
        public AfterTransferActionInvokedEvent(string sessionId, TransferSettingsGain transferSettingsGain) : base(sessionId)
        {
            // The enum value is stored as given. StringEnumConverter on the property serializes it
            // by name, so renaming enum members changes the logged values even if the numbers stay
            // the same.
            this.TransferSettingsGain = transferSettingsGain;
        }

        /// <summary>Gets the Transfer Settings Gain.</summary>
        /// <value>The TransferSettingsGain.</value>
        [DataDictionary(ValidFrom = "20.2", Description = "TransferSettingsGain")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TransferSettingsGain TransferSettingsGain { get; }

        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
