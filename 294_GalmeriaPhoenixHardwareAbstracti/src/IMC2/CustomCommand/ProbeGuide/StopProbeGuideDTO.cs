/*
 * Carries the side for stopping a probe guide; "side" must be present but may be null.
 */
using Newtonsoft.Json;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide
{
    public class StopProbeGuideDTO
    {
        [JsonProperty("side", Required = Required.AllowNull)]
        public string Side { get; set; }
    }
}
