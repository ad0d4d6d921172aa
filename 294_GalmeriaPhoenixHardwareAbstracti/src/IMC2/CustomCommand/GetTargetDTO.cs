/*
 * Carries a target reply holding a single curve, and the parameter set sent when requesting a
 * target. DTOConverter fills TargetParametersDTO from RemTargetParameters. Several JSON keys
 * differ from the property names, so check the attribute, not the property, when matching the wire
 * format.
 */
using Newtonsoft.Json;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    public class TargetDTO
    {
        [JsonProperty("curve")]
        public RemCurve TargetCurve { get; set; }
    }

    public class TargetParametersDTO
    {
        [JsonProperty("clientType")]
        public string ClientType { get; set; }

        [JsonProperty("rationale")]
        public string Rationale { get; set; }

        /// <summary>
        /// Sent under the key "level", not "inputLevel".
        /// </summary>
        [JsonProperty("level")]
        public int InputLevel { get; set; }

        /// <summary>
        /// Sent under the key "languageTonality".
        /// </summary>
        [JsonProperty("languageTonality")]
        public string Language { get; set; }

        /// <summary>
        /// Sent under the key "hearingAidExperience".
        /// </summary>
        [JsonProperty("hearingAidExperience")]
        public string Experience { get; set; }

        [JsonProperty("useBC")]
        public bool UseBC { get; set; }

        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("binauralFitting")]
        public bool BinauralFitting { get; set; }

        [JsonProperty("circuitType")]
        public string CircuitType { get; set; }

        [JsonProperty("widebandCompressionThreshold")]
        public int CompressionThreshold { get; set; }

        [JsonProperty("wideBandCompressionSpeed")]
        public string CompressionSpeed { get; set; }

        [JsonProperty("limiting")]
        public string Limiting { get; set; }

        [JsonProperty("programType")]
        public string ProgramType { get; set; }

        [JsonProperty("verificationSignal")]
        public string VerificationSignal { get; set; }

        [JsonProperty("referencePosition")]
        public string ReferencePosition { get; set; }

        [JsonProperty("referenceOrientation")]
        public int ReferenceOrientation { get; set; }
    }
}
