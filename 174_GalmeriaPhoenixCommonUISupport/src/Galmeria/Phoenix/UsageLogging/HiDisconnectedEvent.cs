/*
 * Records that one or both HI instruments were disconnected, along with the reason. The
 * constructor reduces the sides array to a single label, "Both", "Left" or "Right", and stores the
 * reason unchanged.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla", Purpose = "Logs whenever HI is disconnected from the fSW because of provided reason")]
    public class HiDisconnectedEvent : UsageLoggingSessionEventBase
    {
        public HiDisconnectedEvent(string sessionId, StrictSide[] sides, DisconnectionReason reason) : base(sessionId)
        {
            // "Both" is tested first because an array that holds both sides would also match each
            // single-side test. Duplicates such as {Left, Left} still give "Left".
            if (sides.Contains(StrictSide.Left) && sides.Contains(StrictSide.Right))
            {
                this.DisconnectedSides = "Both";
            }
            else if (sides.Contains(StrictSide.Left))
            {
                this.DisconnectedSides = "Left";
            }
            else if (sides.Contains(StrictSide.Right))
            {
                // If sides holds neither value, as with an empty array, DisconnectedSides stays
                // null. A null array throws from Contains.
                this.DisconnectedSides = "Right";
            }
            this.Reason = reason;
        }

        [DataDictionary(Description = "Sides of the instruments that were disconnected", ValidFrom = "24.1")]
        public string DisconnectedSides { get; }         

        [DataDictionary(Description = "Disconnection reason", ValidFrom = "24.1")]
        public DisconnectionReason Reason { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);

    }
}
