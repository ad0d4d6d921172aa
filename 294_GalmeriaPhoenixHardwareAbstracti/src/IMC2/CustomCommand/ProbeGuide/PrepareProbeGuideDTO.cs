/*
 * Maps the JSON settings for preparing a probe guide. Json.NET throws when
 * properPlacementDistThreshold or maxDist is missing.
 */
using Newtonsoft.Json;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide
{
    public class PrepareProbeGuideDTO
    {
        [JsonProperty("properPlacementDistThreshold", Required = Required.Always)]
        public double ProperPlacementThreshold { get; set; }

        /// <summary>
        /// Without Required, a missing minDist is accepted and stays 0.
        /// </summary>
        [JsonProperty("minDist")]
        public double MinDistance { get; set; }

        [JsonProperty("maxDist", Required = Required.Always)]
        public double MaxDistance { get; set; }
    }
}
