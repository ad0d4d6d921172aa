/*
 * FunctionArgumentConverter produces this form from an HIConfigurationChipCommand once the
 * negotiated version reaches Release24Q2, and decodes it back whatever the negotiated version.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the HIConfigurationChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class HIConfigurationChipCommandDTOv3 : ChipCommandDTOv1
    {
        public ChipEffectResultDTOv1[] ChipEffectInfo { get; set; }
        public Dictionary<string, object> DetectInfo { get; set; }
        /// <summary>
        /// The only map in this class typed as IReadOnlyDictionary; the other maps are plain
        /// Dictionary properties.
        /// </summary>
        public IReadOnlyDictionary<string, object> EndUserSettings { get; set; }
        public ushort FittingSystemDataCheckSum { get; set; }
        public Dictionary<string, object> FittingSystemDataInfo { get; set; }
        public HiidDataDTOv1 HiidData { get; set; }
        public HIConfigurationPersistanceOptionDTOv2 PersistanceOption { get; set; }
    }
}
