/*
 * Target systems; Newtonsoft.Json serializes each as its lowercase EnumMember string, such as
 * "ios" or "cloud", instead of a number.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Systems
    {
        [EnumMember(Value = "ios")]
        iOS,

        [EnumMember(Value = "android")]
        Android,

        [EnumMember(Value = "windows")]
        Windows,

        [EnumMember(Value = "linux")]
        Linux,

        [EnumMember(Value = "cloud")]
        Cloud
    }
}
