/*
 * Maps one probe-guide reading from JSON: placement distance and a correctness flag. Both keys
 * must be present and non-null.
 */
using Newtonsoft.Json;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide
{
    public class ProbeGuideValueDTO
    {
        [JsonProperty("placementDist", Required = Required.Always)]
        public double Distance { get; set; }

        [JsonProperty("placementCorrect", Required = Required.Always)]
        public bool IsPlacementCorrect { get; set; }
    }
}
