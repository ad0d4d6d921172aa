/*
 * Timing record for a named action. Unlike the other entries it has no message, because it derives
 * straight from the base entry.
 */
namespace Syrora.SoundStudio.Logging.LogEntries
{
    using System;
    using System.Collections.Generic;

    public class PerformanceTraceEntry : BaseLogEntry
    {
        public PerformanceTraceEntry(string action, TimeSpan duration)
        {
            this.Action = action;
            this.Duration = duration;
        }

        public PerformanceTraceEntry(string action, TimeSpan duration, string category)
            : this(action, duration)
        {
            this.Category = category;
        }

        public PerformanceTraceEntry(string action, TimeSpan duration, string category, IEnumerable<KeyValuePair<string, object>> customProperties)
            : this(action, duration, category)
        {
            this.CopyCustomPropertiesFrom(customProperties);
        }

        public string Action { get; set; }

        public TimeSpan Duration { get; set; }

        internal override void CopyPropertiesToDictionary(IDictionary<object, object> dict)
        {
            base.CopyPropertiesToDictionary(dict);

            // Written after the base keys, so it replaces any custom property named Action.
            dict["Action"] = this.Action;
            // Uses the invariant "c" format, so 1.5 seconds becomes 00:00:01.5000000 and 1 day 2
            // hours becomes 1.02:00:00.
            dict["Duration"] = this.Duration.ToString("c");
        }
    }
}
