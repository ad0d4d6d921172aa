/*
 * Describes preference defaults for one pediatric age group, bounded by ages in months, with two
 * sets of generation-dependent settings and several feature on/off flags; both classes are WCF
 * data contracts.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.PreferenceManager
{
    [DataContract]
    public class PediatricAgeGroup
    {
        [DataMember]
        public int AgeGroupIndex { get; set; }
        [DataMember]
        public int LowerAgeBoundaryInMonths { get; set; }
        [DataMember]
        public int UpperAgeBoundaryInMonths { get; set; }
        /// <summary>
        /// OsnPreferences and DnnPreferences are public fields rather than properties, but
        /// DataMember serializes them the same way; each stays null until it is assigned.
        /// </summary>
        [DataMember]
        public PediatricGenerationDependentData OsnPreferences;
        [DataMember]
        public PediatricGenerationDependentData DnnPreferences;
        [DataMember]
        public bool SpatialNoiseReduction { get; set; }
        [DataMember]
        public bool VolumeControl { get; set; }
        [DataMember]
        public bool ProgramSwitch { get; set; }
        [DataMember]
        public bool MuteFunction { get; set; }
        [DataMember]
        public BeepsRuleState.PossibleStates Beeps { get; set; }
        [DataMember]
        public bool VisualIndicators { get; set; }
    }


    [DataContract]
    public class PediatricGenerationDependentData
    {
        [DataMember]
        public bool Directionality { get; set; }
        /// <summary>
        /// The directionality level reuses the help rule's five-value enum, whose own comment says
        /// its member order must stay fixed.
        /// </summary>
        [DataMember]
        public HelpRuleState.PossibleStates DirectionalityLevel { get; set; }
        [DataMember]
        public DirectionalityRuleState.PossibleStates DirectionalityOpenSoundNavigator { get; set; }
        [DataMember]
        public bool NoiseReduction { get; set; }
        [DataMember]
        public double NoiseReductionAtLowExternalSoundLevel { get; set; }
        [DataMember]
        public double NoiseReductionAtHighExternalSoundLevel { get; set; }
    }
}
