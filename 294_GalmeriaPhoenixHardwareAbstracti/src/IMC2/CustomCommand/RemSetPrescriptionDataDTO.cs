using Newtonsoft.Json;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    /// <summary>
    /// An object that will be passed to RemService during SetPrescriptionData transfer.
    /// </summary>
    public class RemSetPrescriptionDataDTO
    {
        /// <summary>
        /// Rationales, levels and target types the fitting side can accept; the arrays are passed
        /// through as they are.
        /// </summary>
        [JsonProperty("supportedRationales")]
        public string[] SupportedRationales { get; set; }

        [JsonProperty("supportedLevels")]
        public int[] SupportedLevels { get; set; }

        [JsonProperty("supportedTargetTypes")]
        public string[] SupportedTargetTypes { get; set; }
    }
}
