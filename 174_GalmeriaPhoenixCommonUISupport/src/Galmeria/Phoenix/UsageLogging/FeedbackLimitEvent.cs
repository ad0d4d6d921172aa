/*
 * Records a feedback limit event and reports, for each side, whether the event applied to it. A
 * side that is not among the connected sides reads "No Device". A connected side reads "True" or
 * "False", depending on whether it appears in the sides array.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class FeedbackLimitEvent : UsageLoggingSessionEventBase
    {
        public FeedbackLimitEvent(string sessionId, StrictSide[] sides, string eventName, string description, StrictSide[] connectedSides ) : base(sessionId)
        {
            // When sides is null nothing is assigned, so all four properties, including the name
            // and the description, stay null.
            if (sides != null)
            {
                // connectedSides must be non-null whenever sides is, because Enumerable.Contains
                // throws on a null source.
                if (connectedSides.Contains(StrictSide.Left))
                {
                    // With sides {Left} and connectedSides {Left, Right}, EventOnLeft is "True"
                    // and EventOnRight is "False".
                    this.EventOnLeft = sides.Contains(StrictSide.Left).ToString();
                }
                else
                {
                    this.EventOnLeft = "No Device";
                }
                if(connectedSides.Contains(StrictSide.Right))
                {
                    this.EventOnRight = sides.Contains(StrictSide.Right).ToString();
                }
                else
                {
                    this.EventOnRight = "No Device";
                }
                
                // The name and description are set only inside the null check, so they are logged
                // only when sides was given.
                this.FeedbackLimitEventName = eventName;
                this.FeedbackLimitDescription = description;
            }
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string FeedbackLimitEventName { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string FeedbackLimitDescription { get; }
                
        [DataDictionary(ValidFrom = "20.2")]
        public string EventOnLeft { get; }
        
        [DataDictionary(ValidFrom = "20.2")]
        public string EventOnRight { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
