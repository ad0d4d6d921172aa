using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>
    /// Represents the UsageLoggingEvent for BeforeTransferActionInvoked 
    /// <see cref="TransferSettingsManagerInterface.BeforeTransfer"/> event. Will be fired before a transfer of HI parameters.
    /// Event will log App Version, Clone Id, HI Parameters of HI read/fit, Fitting type of successfully loaded
    /// session and HI Parameters of newly fitted HI.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.ApplicationService.UsageLoggingService.UsageLoggingEventBase" />
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public sealed class BeforeTransferActionInvokedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeforeTransferActionInvokedEvent"/> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="transferSettingsHIParameters">The transfer settings HI parameters</param>
        public BeforeTransferActionInvokedEvent(string sessionId, TransferSettingsHIParameters transferSettingsHIParameters) : base(sessionId)
        {
            // Stored as passed and not checked for null. Unlike the gain enum in
            // AfterTransferActionInvokedEvent, this property has no converter attribute, so it is
            // serialized with the default settings.
            this.TransferSettingsHIParameters = transferSettingsHIParameters;
        }

        /// <summary>Gets the Transfer Settings HI Parameters.</summary>
        /// <value>The TransferSettingsHIParameters.</value>
        [DataDictionary(ValidFrom = "20.2", Description = "TransferSettingsHIParameters")]
        public TransferSettingsHIParameters TransferSettingsHIParameters { get; }

        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
