/*
 * Debug entry that names an action. Each longer constructor chains to the shorter one and sets one
 * more field.
 */
namespace Syrora.SoundStudio.Logging.LogEntries
{
    using System.Collections.Generic;

    public class DebugEntry : BaseLogEntryWithMessage
    {
        public DebugEntry(string action)
        {
            this.Action = action;
        }

        public DebugEntry(string action, string message)
            : this(action)
        {
            this.Message = message;
        }

        /// <summary>
        /// A null category passed here replaces the default of UNSPECIFIED.
        /// </summary>
        public DebugEntry(string action, string message, string category)
            : this(action, message)
        {
            this.Category = category;
        }

        public DebugEntry(string action, string message, string category, IEnumerable<KeyValuePair<string, object>> customProperties)
            : this(action, message, category)
        {
            this.CopyCustomPropertiesFrom(customProperties);
        }

        public string Action { get; set; }

        /// <summary>
        /// Action is written after the base keys, so it replaces any custom property also named
        /// Action.
        /// </summary>
        internal override void CopyPropertiesToDictionary(IDictionary<object, object> dict)
        {
            base.CopyPropertiesToDictionary(dict);

            dict["Action"] = this.Action;
        }
    }
}
