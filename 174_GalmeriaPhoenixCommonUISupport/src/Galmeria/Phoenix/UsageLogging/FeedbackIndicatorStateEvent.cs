/*
 * Records the feedback indicator state on each side for a tool, turning a nullable per-side flag
 * into a fixed text label. The constructor handles each side on its own. A side with no instrument
 * is logged as "No Device". On a side with an instrument, the flag is mapped through the lookup
 * table, so only the three table values or "No Device" can reach the logged properties.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class FeedbackIndicatorStateEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The keys are the two strings bool.ToString returns ("True" and "False") plus the marker
        /// used for a missing flag, so every possible flag value has an entry and the lookup cannot
        /// miss.
        /// </summary>
        private readonly IDictionary<string, string> feedbackIndicatorLoggingStateStrings = new Dictionary<string, string>
        {
            { "FeedbackIndicatorNotEnabled", "FeedbackIndicatorNotEnabled" },
            { "False", "NoRisk" },
            { "True", "Risk" }
        };

        public FeedbackIndicatorStateEvent(
            string sessionId, 
            string toolName, 
            Sideable<bool?> feedbackIndicatorLoggingState, 
            Sideable<bool> hasInstrument) : base(sessionId)
        {
            ToolName = toolName;
            if (hasInstrument.Left)
            {
                // With an instrument on the left, a null flag uses the marker key and logs
                // "FeedbackIndicatorNotEnabled", and a true flag becomes "True", which maps to
                // "Risk".
                LeftFeedbackIndicator = feedbackIndicatorLoggingStateStrings[(feedbackIndicatorLoggingState.Left.HasValue ? feedbackIndicatorLoggingState.Left.Value.ToString() 
                                                                                                                           : "FeedbackIndicatorNotEnabled")];
            }
            else
            {
                // The flag is not read when the side has no instrument, so a flag set for an empty
                // side is dropped.
                LeftFeedbackIndicator = "No Device";
            }

            if (hasInstrument.Right)
            {
                // The right side uses the same mapping, so a false flag becomes "False" and is
                // then logged as "NoRisk".
                RightFeedbackIndicator = feedbackIndicatorLoggingStateStrings[(feedbackIndicatorLoggingState.Right.HasValue ? feedbackIndicatorLoggingState.Right.Value.ToString() 
                                                                                                                            : "FeedbackIndicatorNotEnabled")];
            }
            else
            {
                RightFeedbackIndicator = "No Device";
            }
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string ToolName { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string LeftFeedbackIndicator { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string RightFeedbackIndicator { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
