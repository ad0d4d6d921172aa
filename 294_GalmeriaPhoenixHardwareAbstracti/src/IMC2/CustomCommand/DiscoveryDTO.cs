/*
 * Shape of a discovery reply: the methods a module offers, each with the version strings it
 * supports.
 */
using Newtonsoft.Json;
using Galmeria.Phoenix;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
// using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Utilities;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    public class DiscoveryDTO
    {
        [JsonProperty("methods")]
        public MethodDTO[] Methods { get; set; }
    }

    public class MethodDTO
    {
        [JsonProperty("methodName")]
        public string Name { get; set; }

        /// <summary>
        /// The versions are plain strings; this type does not order or compare them.
        /// </summary>
        [JsonProperty("versions")]
        public string[] Versions { get; set; }
    }
}
