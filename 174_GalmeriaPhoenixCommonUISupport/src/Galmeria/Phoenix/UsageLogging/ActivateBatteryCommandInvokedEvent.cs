using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>
    /// Represents the UsageLoggingEvent for ActivateBatteryCommand Invoked to store
    /// the battery lifespans. The several instruments ordered by instrument id
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.ApplicationService.UsageLoggingService.UsageLoggingEventBase" />
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public sealed class ActivateBatteryCommandInvokedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivateBatteryCommandInvokedEvent"/> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="lifespans">The battery lifespans</param>
        public ActivateBatteryCommandInvokedEvent(string sessionId, int[] lifespans) : base(sessionId)
        {
            // The array reference is stored as given, so a caller that changes the array
            // afterwards also changes the logged lifespans. Null is not rejected.
            this.Lifespans = lifespans;
        }

        /// <summary>Gets the lifespans.</summary>
        /// <value>The lifespans.</value>
        [DataDictionary(ValidFrom = "20.2")]
        public int[] Lifespans { get; }

        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
