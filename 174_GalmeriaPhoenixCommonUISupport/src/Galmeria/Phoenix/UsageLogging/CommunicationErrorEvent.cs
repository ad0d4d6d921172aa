using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>Represents the usage logging event fired after a communication error.</summary>
    [DataDictionary(
        Type = "Event", 
        DataSensitivity = Sensitivity.Restricted, 
        Service = "Godzilla", 
        Purpose = "Logs communication error between instrument and fitting software")]
    [AutoListedUsageLoggingEvent]
    public class CommunicationErrorEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// A null side means the error is not tied to a single side. The property comment limits
        /// side attribution to stereo operations where one side fails.
        /// </summary>
        public CommunicationErrorEvent(string sessionId, string programmingDevice, CommunicationErrorInfo communicationErrorInfo, StrictSide? side) : base(sessionId)
        {
            // Assignments copy the arguments with no validation. The class is not sealed, unlike
            // the transfer and button events, so subclasses can extend it.
            ProgrammingDevice = programmingDevice;
            CommunicationErrorInfo = communicationErrorInfo;
            Side = side;
        }

        /// <summary>
        /// Name of the programming device used
        /// </summary>
        [DataDictionary(ValidFrom = "24.2")]
        public string ProgrammingDevice { get; }

        /// <summary>
        /// Communication error info with details of error adequate for the currently used device type
        /// </summary>
        [DataDictionary(ValidFrom = "24.2")]
        public CommunicationErrorInfo CommunicationErrorInfo { get; }

        /// <summary>
        /// Indicator used in case of a stereo operation and one side fails
        /// </summary>
        [DataDictionary(ValidFrom = "24.2")]
        public StrictSide? Side { get; }

        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "24.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
