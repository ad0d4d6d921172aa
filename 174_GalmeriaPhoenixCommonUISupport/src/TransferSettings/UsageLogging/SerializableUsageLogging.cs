using Newtonsoft.Json;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging
{
    /// <summary>
    /// Base class for usage logging info that can be serialized/deserialized (with Newtonsoft.Json).
    /// </summary>
    public abstract class SerializableUsageLogging
    {
        /// <summary>
        /// ToString returns the JSON form, so string formatting and logging of these objects
        /// produce serialized output.
        /// </summary>
        public override string ToString()
        {
            return Serialize();
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static T Deserialize<T>(string input)
        {
            // These settings are used only when reading. Serialize uses the library defaults, so
            // null properties are written as explicit nulls.
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,               // Keep this settings to support serialization/deserialization/serialization cycle (without automatic filling of default values)
                MissingMemberHandling = MissingMemberHandling.Ignore        // Keep this setting to support older version of log messages
            };

            return JsonConvert.DeserializeObject<T>(input, settings);
        }
    }
}
