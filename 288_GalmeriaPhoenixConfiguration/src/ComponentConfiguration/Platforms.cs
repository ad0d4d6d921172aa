/*
 * Platform kinds, which Newtonsoft.Json reads and writes as their lowercase EnumMember strings
 * instead of numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Platforms
    {
        [EnumMember(Value = "mobile")]
        Mobile,

        [EnumMember(Value = "desktop")]
        Desktop,

        [EnumMember(Value = "api")]
        API
    }
}
