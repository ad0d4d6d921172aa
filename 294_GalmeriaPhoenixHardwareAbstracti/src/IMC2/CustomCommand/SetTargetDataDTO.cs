/*
 * Maps the JSON target-data document to three nested classes. Targets, target type and rationale
 * are required, while audiograms are optional. Every curve uses RemCurve.
 */
using Newtonsoft.Json;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    public class SetTargetDataDTO
    {
        /// <summary>
        /// Optional; when the key is absent the array stays null, so readers must check it before
        /// iterating.
        /// </summary>
        [JsonProperty("audiograms")]
        public RemAudiogramDTO[] Audiograms { get; set; }

        [JsonProperty("targets", Required = Required.Always)]
        public SetTargetDTO[] Targets { get; set; }

        [JsonProperty("targetType", Required = Required.Always)]
        public string TargetType { get; set; }

        [JsonProperty("rationale", Required = Required.Always)]
        public string Rationale { get; set; }
    }

    /// <summary>
    /// Hearing data for one side. The ac, bc and ucl curves may be missing and then stay null,
    /// while side and hlsplConversion must be present and non-null.
    /// </summary>
    public class RemAudiogramDTO
    {
        [JsonProperty("ac")]
        public RemCurve AudiogramAC { get; set; }

        [JsonProperty("bc")]
        public RemCurve AudiogramBC { get; set; }

        [JsonProperty("ucl")]
        public RemCurve AudiogramUCL { get; set; }

        [JsonProperty("side", Required = Required.Always)]
        public string Side { get; set; }

        [JsonProperty("hlsplConversion", Required = Required.Always)]
        public RemCurve HLSPLConversion { get; set; }
    }

    /// <summary>
    /// One target curve for one side at an integer level; all three keys are required.
    /// </summary>
    public class SetTargetDTO
    {
        [JsonProperty("side", Required = Required.Always)]
        public string Side { get; set; }

        [JsonProperty("level", Required = Required.Always)]
        public int Level { get; set; }

        [JsonProperty("curve", Required = Required.Always)]
        public RemCurve Curve { get; set; }
    }
}
