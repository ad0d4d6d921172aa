using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// A class that holds the trimmer specification as it is stored in the configuration files.
    /// </summary>
    [DebuggerDisplay("Unit={TrimmerUnit}, Name={TrimmerName}, TrimmerScope={TrimmerScope}, PartScope={SystemPartScope}")]
    [DataContract(Namespace = "")]
    public class TrimmerSpec
    {
        /// <summary>
        /// Gets or sets class instance configuration index
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string ConfigName { get; set; }
        /// <summary>
        /// Gets or sets the trimmer name as defined in the prodreg
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string TrimmerName { get; set; }
        /// <summary>
        /// Gets or sets the type of trimmer
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public TrimmerType TrimmerType { get; set; }
        /// <summary>
        /// Gets or sets the trimmer unit as defined in the prodreg
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string TrimmerUnit { get; set; }
        /// <summary>
        /// Gets or sets the trimmer scope as defined in the prodreg
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string TrimmerScope { get; set; }
        /// <summary>
        /// Gets or sets the system part scope as defined in the prodreg
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string SystemPartScope { get; set; }
        /// <summary>
        /// Gets or sets the fully qualified pathname to the model used for the transformation of the trimmer
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string Transformation { get; set; }
        /// <summary>
        /// Gets or sets the fully qualified pathname to the model used for the validation of the trimmer
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string Validation { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the trimmer is read-only
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// Gets or sets the defintion of the corresponding prodregs
        /// </summary>
        [DataMember]
        public ProdRegDefinition[] ProdReg { get; set; }
        /// <summary>
        /// Gets or sets the definition of read only prodregs
        /// </summary>
        [DataMember]
        public ProdRegDefinition[] ReadOnlyProdReg { get; set; }
        /// <summary>
        /// Gets or sets a list of trimmers that need to be validated when the trimmer is to be validated 
        /// </summary>
        [XmlArray("TrimmersToValidate", IsNullable = true)]
        public string[] TrimmersToValidate { get; set; }
        /// <summary>
        /// Gets or sets a list of prodregs definitions to be used when validating
        /// </summary>
        [DataMember]
        public ProdRegDefinition[] ProdRegForValidation { get; set; }
        /// <summary>
        /// Gets or sets the IDs of the curves that are affected when the trimmer value is changed
        /// </summary>
        [DataMember]
        public CurveType[] AffectedCurves { get; set; }
        /// <summary>
        /// Gets or sets the restrictions on the trimmer editing
        /// </summary>
        [XmlArray("Restrictions", IsNullable = true)]
        [XmlArrayItem("AvailableVariabilityRestriction", typeof(AvailableVariabilityRestriction))]
        [XmlArrayItem("BinauralAntiFeedbackFmSwitchReadOnlyRestriction", typeof (BinauralAntiFeedbackFmSwitchReadOnlyRestriction))]
        [XmlArrayItem("BinauralBroadbandOnOffRestriction", typeof (BinauralBroadbandOnOffRestriction))]
        [XmlArrayItem("BinauralMuteOnOffRestriction", typeof(BinauralMuteOnOffRestriction))]
        [XmlArrayItem("BinauralProgramChangeRestriction", typeof(BinauralProgramChangeRestriction))]
        [XmlArrayItem("BinauralTinnitusVolumeControlRestriction", typeof(BinauralTinnitusVolumeControlRestriction))]
        [XmlArrayItem("BinauralVolumeControlHardwareCapabilitiesRestriction", typeof(BinauralVolumeControlHardwareCapabilitiesRestriction))]
        [XmlArrayItem("BinauralVolumeControlRestriction", typeof(BinauralVolumeControlRestriction))]
        [XmlArrayItem("CallIndicatorRestriction", typeof(CallIndicatorRestriction))]
        [XmlArrayItem("CombinedStringProdRegDependentIsReadOnlyRestriction", typeof(CombinedStringProdRegDependentIsReadOnlyRestriction))]
        [XmlArrayItem("DifferentStringValueRestriction", typeof(DifferentStringValueRestriction))]
        [XmlArrayItem("DirectionalityAndNoiseReductionDependentIsEmptyRestriction", typeof(DirectionalityAndNoiseReductionDependentIsEmptyRestriction))]
        [XmlArrayItem("DirectionalityAndNoiseReductionDependentIsReadOnlyRestriction", typeof(DirectionalityAndNoiseReductionDependentIsReadOnlyRestriction))]
        [XmlArrayItem("FlightModeBeepRestriction", typeof(FlightModeBeepRestriction))]
        [XmlArrayItem("GenerationVersionRestriction", typeof(GenerationVersionRestriction))]
        [XmlArrayItem("HardwareCapabilitiesAndBinauralCommunicationRestriction", typeof(HardwareCapabilitiesAndBinauralCommunicationRestriction))]
        [XmlArrayItem("HardwareCapabilitiesRestriction", typeof(HardwareCapabilitiesRestriction))]
        [XmlArrayItem("InstrumentsSidesRestriction", typeof(InstrumentsSidesRestriction))]
        [XmlArrayItem("MaximumGenerationVersionReadOnlyRestriction", typeof(MaximumGenerationVersionReadOnlyRestriction))]
        [XmlArrayItem("MaximumGenerationVersionRestriction", typeof(MaximumGenerationVersionRestriction))]
        [XmlArrayItem("MicInputIsReadOnlyRestriction", typeof(MicInputIsReadOnlyRestriction))]
        [XmlArrayItem("MicInputRestriction", typeof(MicInputRestriction))]   
        [XmlArrayItem("MultiSelectProgramVariabilityRestriction", typeof(MultiSelectProgramVariabilityRestriction))]
        [XmlArrayItem("MultiSelectVariabilityRestriction", typeof(MultiSelectVariabilityRestriction))]
        [XmlArrayItem("MuteOnOffRestriction", typeof(MuteOnOffRestriction))]
        [XmlArrayItem("PossibleValuesNumberIsEmptyRestriction", typeof(PossibleValuesNumberIsEmptyRestriction))]
        [XmlArrayItem("PossibleValuesNumberIsReadOnlyRestriction", typeof(PossibleValuesNumberIsReadOnlyRestriction))]
        [XmlArrayItem("PossibleValuesRestriction", typeof(PossibleValuesRestriction))]
        [XmlArrayItem("ProgramChangeRestriction", typeof(ProgramChangeRestriction))]
        [XmlArrayItem("ProgramCountRestriction", typeof(ProgramCountRestriction))]
        [XmlArrayItem("ProgramTemplateRestriction", typeof(ProgramTemplateRestriction))]
        [XmlArrayItem("ProgramVariabilityCountRestriction", typeof(ProgramVariabilityCountRestriction))]
        [XmlArrayItem("RationaleRestriction", typeof(RationaleRestriction))]
        [XmlArrayItem("ReadOnlyProgramsRestriction", typeof(ReadOnlyProgramsRestriction))]
        [XmlArrayItem("ReadOnlyProgramTemplateRestriction", typeof(ReadOnlyProgramTemplateRestriction))]
        [XmlArrayItem("ReadOnlyStringProdRegRestriction", typeof(ReadOnlyStringProdRegRestriction))]
        [XmlArrayItem("SameStringValueRestriction", typeof(SameStringValueRestriction))]
        [XmlArrayItem("SingleMicProdRegDependentIsReadOnlyRestriction", typeof(SingleMicProdRegDependentIsReadOnlyRestriction))]
        [XmlArrayItem("SingleOffValueRestriction", typeof(SingleOffValueRestriction))]
        [XmlArrayItem("StringProdRegDependentIsEmptyRestriction", typeof(StringProdRegDependentIsEmptyRestriction))]
        [XmlArrayItem("StringProdRegDependentIsReadOnlyRestriction", typeof(StringProdRegDependentIsReadOnlyRestriction))]
        [XmlArrayItem("StringProdRegDependentNotApplicableRestriction", typeof(StringProdRegDependentNotApplicableRestriction))]
        [XmlArrayItem("TinnitusVolumeControlRestriction", typeof(TinnitusVolumeControlRestriction))]
        [XmlArrayItem("TrimmerRestriction", typeof(TrimmerRestriction))]
        [XmlArrayItem("VariabilityRestriction", typeof(VariabilityRestriction))]
        [XmlArrayItem("VolumeControlHardwareCapabilitiesRestriction", typeof(VolumeControlHardwareCapabilitiesRestriction))]
        [XmlArrayItem("VolumeControlOnOffRestriction", typeof(VolumeControlOnOffRestriction))]
        public TrimmerRestriction[] Restrictions { get; set; } = new[] { new TrimmerRestriction() };
    }
}
