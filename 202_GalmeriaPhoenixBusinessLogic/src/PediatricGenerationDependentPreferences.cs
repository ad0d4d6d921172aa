using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Directionality and noise-reduction preferences. One instance is kept per generation (OSN or
    /// DNN) inside each PediatricAgeGroup.
    /// </summary>
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [DataContract]
    public class PediatricGenerationDependentPreferences
    {
        /// <summary>
        /// Directionality rule active
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public bool Directionality { get; set; }
        
        /// <summary>
        /// Help/directionality rule state variant - low/mid/high
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public HelpRuleState.PossibleStates DirectionalityLevel { get; set; }
        
        /// <summary>
        /// Directionality rule state variant - omni/section/super
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public DirectionalityRuleState.PossibleStates DirectionalityOpenSoundNavigator { get; set; }

        /// <summary>
        /// Noise reduction rule active
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public bool NoiseReduction { get; set; }

        /// <summary>
        /// Noise reduction [dB] at low external sound levels
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double NoiseReductionAtLowExternalSoundLevel { get; set; }

        /// <summary>
        /// Noise reduction [dB] at high external sound levels
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public double NoiseReductionAtHighExternalSoundLevel { get; set; }

        /// <summary>
        /// Every member is a value type or an enum, so a member-wise copy is already a full deep
        /// copy. A reference-type member added later would need its own copy here.
        /// </summary>
        public PediatricGenerationDependentPreferences Copy()
        {
            var result = new PediatricGenerationDependentPreferences
            {
                Directionality = Directionality,
                DirectionalityLevel = DirectionalityLevel,
                DirectionalityOpenSoundNavigator = DirectionalityOpenSoundNavigator,
                NoiseReduction = NoiseReduction,
                NoiseReductionAtHighExternalSoundLevel = NoiseReductionAtHighExternalSoundLevel,
                NoiseReductionAtLowExternalSoundLevel = NoiseReductionAtLowExternalSoundLevel
            };

            return result;
        }
    }
}
