/*
 * Incoming target request. Required.Always makes Json.NET throw when rationale, levels, sides or
 * targetType is absent or null, while reug may be omitted. A missing reugReferenceOrientation
 * leaves the int at 0.
 */
using Newtonsoft.Json;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    public class RequestTargetInfoDTO
    {
        [JsonProperty("rationale", Required = Required.Always)]
        public string Rationale { get; set; }

        [JsonProperty("levels", Required = Required.Always)]
        public int[] Levels { get; set; }

        [JsonProperty("sides", Required = Required.Always)]
        public string[] Sides { get; set; }

        [JsonProperty("targetType", Required = Required.Always)]
        public string TargetType { get; set; }

        [JsonProperty("reug")]
        public RemCurve Reug { get; set; }

        [JsonProperty("reugReferenceOrientation")]
        public int ReugReferenceOrientation { get; set; }
    }
}
