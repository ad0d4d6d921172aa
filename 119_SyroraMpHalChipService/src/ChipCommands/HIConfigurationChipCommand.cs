using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// Command for executing a configuration chain on the chip service.
    /// </summary>
    [DataContract]
    public class HIConfigurationChipCommand : ChipCommand
    {
        /// <summary>
        /// Constructor for adding hiid, platform and hiid interface version.
        /// </summary>
        /// <param name="hiidData">Information about where to extract Hiid from</param>
        /// <param name="detectInfo">Detect information</param>
        /// <param name="fittingSystemDataInfo">Fitting System Data information</param>
        /// <param name="chipEffectInfo">Chip effect information</param>
        /// <param name="fittingSystemDataCheckSum">Fitting system data checksum</param>
        public HIConfigurationChipCommand(HiidData hiidData, IDictionary<string, object> detectInfo,
            IDictionary<string, object> fittingSystemDataInfo, ChipEffectResult[] chipEffectInfo, ushort fittingSystemDataCheckSum)
        {
            HiidData = hiidData;
            DetectInfo = detectInfo;
            FittingSystemDataInfo = fittingSystemDataInfo;
            ChipEffectInfo = chipEffectInfo;
            EndUserSettings = null;
            FittingSystemDataCheckSum = fittingSystemDataCheckSum;
        }

        /// <summary>
        /// Constructor for adding hiid, platform, hiid interface version and end user settings.
        /// </summary>
        /// <param name="hiidData">Information about where to extract Hiid from</param>
        /// <param name="detectInfo">Detect information</param>
        /// <param name="fittingSystemDataInfo">Fitting System Data information</param>
        /// <param name="chipEffectInfo">Chip effect information</param>
        /// <param name="endUserSettings">End User settings which will be applied with the driver settings</param>
        /// <param name="fittingSystemDataCheckSum">Fitting system data checksum</param>
        public HIConfigurationChipCommand(HiidData hiidData, IDictionary<string, object> detectInfo,
            IDictionary<string, object> fittingSystemDataInfo, ChipEffectResult[] chipEffectInfo, IReadOnlyDictionary<string, object> endUserSettings, ushort fittingSystemDataCheckSum)
        {
            HiidData = hiidData;
            DetectInfo = detectInfo;
            FittingSystemDataInfo = fittingSystemDataInfo;
            ChipEffectInfo = chipEffectInfo;
            EndUserSettings = endUserSettings;
            FittingSystemDataCheckSum = fittingSystemDataCheckSum;
        }

        /// <summary>
        /// Parameterless constructor.
        /// </summary>
        public HIConfigurationChipCommand() : base()
        {
        }

        public override string Name => "HIConfigurationChipCommand";

        [DataMember]
        public IDictionary<string, object> DetectInfo { get; set; }

        [DataMember]
        public HiidData HiidData { get; set; }

        [DataMember]
        public IDictionary<string, object> FittingSystemDataInfo { get; set; }

        /// <summary>
        /// Gets or sets the checksum for the fitting system data.
        /// </summary>
        /// <value>
        /// The checksum for the fitting system data.
        /// </value>
        [DataMember]
        public ushort FittingSystemDataCheckSum { get; set; }

        [DataMember]
        public IEnumerable<ChipEffectResult> ChipEffectInfo { get; set; }

        [DataMember]
        public IReadOnlyDictionary<string, object> EndUserSettings { get; set; }

        [DataMember]
        public HIConfigurationPersistanceOption PersistanceOption { get; set; }

        public override bool IsMergable => true;
    }
}
#pragma warning restore 1591
