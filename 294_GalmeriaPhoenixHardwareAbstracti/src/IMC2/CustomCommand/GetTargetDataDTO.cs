/*
 * Shape of a target-info reply: an array of definitions, each naming a rationale, which
 * ToRemTargetInfo converts.
 */
using Newtonsoft.Json;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    public class TargetDefinitionDTO
    {
        [JsonProperty("rationale")]
        public string RationaleName { get; set; }
    }

    public class TargetInfoDTO
    {
        [JsonProperty("targetInfo")]
        public TargetDefinitionDTO[] TargetDefinitions { get; set; }
    }
}
