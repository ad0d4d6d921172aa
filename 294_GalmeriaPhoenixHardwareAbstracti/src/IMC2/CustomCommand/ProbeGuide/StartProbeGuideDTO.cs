/*
 * Carries the side for starting a probe guide; "side" must be present and non-null.
 */
using Newtonsoft.Json;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide
{
    public class StartProbeGuideDTO
    {
        [JsonProperty("side", Required = Required.Always)]
        public string Side { get; set; }
    }
}
