/*
 * Records an action taken by a named user, with an optional message, category and custom
 * properties. These are added by chained constructors that each set one more field.
 */
namespace Syrora.SoundStudio.Logging.LogEntries
{
    using System.Collections.Generic;

    public class UserTraceEntry : BaseLogEntryWithMessage
    {
        public UserTraceEntry(string user, string action)
        {
            this.User = user;
            this.Action = action;
        }

        public UserTraceEntry(string user, string action, string message)
            : this(user, action)
        {
            this.Message = message;
        }

        public UserTraceEntry(string user, string action, string message, string category)
            : this(user, action, message)
        {
            this.Category = category;
        }

        public UserTraceEntry(string user, string action, string message, string category, IEnumerable<KeyValuePair<string, object>> customProperties)
            : this(user, action, message, category)
        {
            this.CopyCustomPropertiesFrom(customProperties);
        }

        public string Action { get; set; }

        public string User { get; set; }

        internal override void CopyPropertiesToDictionary(IDictionary<object, object> dict)
        {
            base.CopyPropertiesToDictionary(dict);

            // User and Action are written after the base keys, so custom properties with those
            // names are replaced. The message is not copied here and travels as the log event's
            // message.
            dict["User"] = this.User;
            dict["Action"] = this.Action;
        }
    }
}
