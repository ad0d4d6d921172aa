using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary> Detection that price point was applied to the instrument.</summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class DemoFlexPricePointAppliedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The new model comes before the previous one in the parameter list. Swapping the two
        /// arguments at a call site compiles but logs them reversed.
        /// </summary>
        public DemoFlexPricePointAppliedEvent(string sessionId, string newInternalInstrumentModel, string previousInternalInstrumentModel) : base(sessionId)
        {
            // Both properties have public setters, so the values can be changed after
            // construction. This event is at version 1.1, matching its registry entry.
            NewInternalInstrumentModel = newInternalInstrumentModel;
            PreviousInternalInstrumentModel = previousInternalInstrumentModel;
        }

        /// <summary>
        /// New internal instrument model of the instrument, whose price point was changed.
        /// </summary>
        [DataDictionary(ValidFrom = "24.1")]
        public string NewInternalInstrumentModel { get; set; }

        /// <summary>
        /// Previous internal instrument model of the instrument, whose price point was applied.
        /// </summary>
        [DataDictionary(ValidFrom = "24.1")]
        public string PreviousInternalInstrumentModel { get; set; }

        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion => new Version(1, 1, 0, 0);
    }
}
