using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Settings for one paediatric age group, with the age range given in months. OSN and DNN
    /// preferences are kept as separate objects so each keeps its own directionality and
    /// noise-reduction options.
    /// </summary>
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [DataContract]
    public class PediatricAgeGroup
    {
        /// <summary>
        /// Identifier of the age group (Age-group 1, Age-group 2, etc.)
        /// This value must correspond to the same age group index as it does in the fitting software.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public int AgeGroupIndex { get; set; }
        
        /// <summary>
        /// Age group lower boundary in months
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public int LowerAgeBoundaryInMonths { get; set; }
        
        /// <summary>
        /// Age group upper boundary in months
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public int UpperAgeBoundaryInMonths { get; set; }
        
        /// <summary>
        /// Spatial noise reduction (SNR / DNR) toggle switch
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public bool SpatialNoiseReduction { get; set; }
        
        /// <summary>
        /// OSN dependent preferences
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public PediatricGenerationDependentPreferences OsnPreferences { get; set; }
        
        /// <summary>
        /// DNN dependent preferences
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public PediatricGenerationDependentPreferences DnnPreferences { get; set; }
        
        /// <summary>
        /// Volume control rule active
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public bool VolumeControl { get; set; }

        /// <summary>
        /// Program switch rule active.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public bool ProgramSwitch { get; set; }

        /// <summary>
        /// Mute function rule active.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public bool MuteFunction { get; set; }

        /// <summary>
        /// Beeps take one of the BeepsRuleState states rather than a plain on/off value.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public BeepsRuleState.PossibleStates Beeps { get; set; }

        /// <summary>
        /// Visual indicators rule active.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public bool VisualIndicators { get; set; }

        /// <summary>
        /// Value members are copied directly. The two preference objects are copied, and a null one
        /// stays null, so the copy never shares preference objects with the source.
        /// </summary>
        public PediatricAgeGroup Copy()
        {
            var result = new PediatricAgeGroup
            {
                AgeGroupIndex = AgeGroupIndex,
                LowerAgeBoundaryInMonths = LowerAgeBoundaryInMonths,
                UpperAgeBoundaryInMonths = UpperAgeBoundaryInMonths,
                VolumeControl = VolumeControl,
                ProgramSwitch = ProgramSwitch,
                MuteFunction = MuteFunction,
                Beeps = Beeps,
                VisualIndicators = VisualIndicators,
                SpatialNoiseReduction = SpatialNoiseReduction,
                OsnPreferences = OsnPreferences?.Copy(),
                DnnPreferences = DnnPreferences?.Copy()
            };

            return result;
        }
    }
}
