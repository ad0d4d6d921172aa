/*
 * Records which connection warnings were shown in a given view during a session. The event keeps
 * the caller's warning sequence as it is, and each DetectConnectWarning turns its optional side
 * into a string when it is built, so the logged data holds plain text for both of its fields.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class DetectConnectWarningsDisplayedEvent : UsageLoggingSessionEventBase
    {
        public DetectConnectWarningsDisplayedEvent(string sessionId, IEnumerable<DetectConnectWarning> warnings, string view) : base(sessionId)
        {
            // Only the reference to the sequence is stored and it is not enumerated here, so a
            // lazy query runs later, whenever Warnings is read.
            this.Warnings = warnings;
            this.View = view;
        }

        [DataDictionary(ValidFrom = "21.2")]
        public IEnumerable<DetectConnectWarning> Warnings { get; }

        [DataDictionary(ValidFrom = "21.2")]
        public string View { get; }

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }

    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class DetectConnectWarning
    {
        /// <summary>
        /// Text logged as the side when no side is given.
        /// </summary>
        private const string BothSideValue = "Both";

        public DetectConnectWarning(string warningId, StrictSide? side)
        {
            this.WarningId = warningId;
            // A null side means the warning covers both sides and becomes "Both"; otherwise the
            // enum name is used, so StrictSide.Left gives "Left".
            this.Side = side.HasValue ? side.Value.ToString() : BothSideValue;
        }
        [DataDictionary(ValidFrom = "21.2")]
        public string WarningId { get; }
        [DataDictionary(ValidFrom = "21.2")]
        public string Side { get; }
    }
}
