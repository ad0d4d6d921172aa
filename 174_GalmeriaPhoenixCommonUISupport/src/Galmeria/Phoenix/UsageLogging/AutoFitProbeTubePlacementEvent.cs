/*
 * A usage-logging event for one probe tube placement measurement. The result and the side are
 * stored as strings made from their enum values, and EventVersion is fixed.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using System;

    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [PhoenixDevelop]
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = TypeValues.Event, Purpose = "Gather information about number of performed PTP measurements and what was result of measurement", DataSensitivity = Sensitivity.NonSensitiveData, Service = "Godzilla", ValidFrom = "24.1")]
    public class AutoFitProbeTubePlacementEvent : UsageLoggingEventBase
    {
        public AutoFitProbeTubePlacementEvent(ProbeTubePlacementResult result, StrictSide side)
        {
            // Enum ToString stores the member name, or the number for a value that is not defined.
            this.Result = result.ToString();
            this.Side = side.ToString();
        }

        [DataDictionary(ValidFrom = "24.1", Description = "End result of Probe Tube Placement measurement")]
        public string Result { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Measured side")]
        public string Side { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion
        {
            // A new Version instance is built on every read, so callers should compare it by
            // value.
            get { return new Version(1, 0, 0, 0); }
        }
    }
}
