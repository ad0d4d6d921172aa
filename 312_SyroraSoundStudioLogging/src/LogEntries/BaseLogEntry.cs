/*
 * Holds the fields every log entry shares and flattens them into a property dictionary for the log
 * event. Subclasses extend the flattening by calling the base copy first and then writing their
 * own keys.
 */
namespace Syrora.SoundStudio.Logging.LogEntries
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    public abstract class BaseLogEntry
    {
        private const string DefaultCategory = "UNSPECIFIED";
        private const string EntryTypePropertyName = "EntryType";
        private const string ProcessIdPropertyName = "ProcessID";
        private const string ThreadIdPropertyName = "ThreadID";

        public string Category { get; set; } = DefaultCategory;

        // Custom properties that can be used for structured logging.
        public IDictionary<string, object> CustomProperties { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Keys are written in a fixed order. A custom property named Category replaces the
        /// category, and the last three keys replace custom properties with the same names.
        /// ThreadID is the thread doing the copy, not the one that built the entry.
        /// </summary>
        internal virtual void CopyPropertiesToDictionary(IDictionary<object, object> dict)
        {
            dict["Category"] = this.Category;
            foreach (var customProperty in this.CustomProperties)
            {
                dict[customProperty.Key] = customProperty.Value;
            }

            dict[EntryTypePropertyName] = this.GetType().Name;
            dict[ProcessIdPropertyName] = Process.GetCurrentProcess().Id;
            dict[ThreadIdPropertyName] = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Null input is skipped. A duplicate or null key makes the dictionary Add throw.
        /// </summary>
        protected void CopyCustomPropertiesFrom(IEnumerable<KeyValuePair<string, object>> customProperties)
        {
            if (customProperties == null)
            {
                return;
            }

            foreach (var property in customProperties)
            {
                this.CustomProperties.Add(property);
            }
        }
    }
}
