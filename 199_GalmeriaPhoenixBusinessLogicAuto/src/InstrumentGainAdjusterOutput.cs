/*
 * Settable data-contract implementation of IInstrumentGainAdjusterOutput carrying a trimmer
 * result, three per-side flags, the affected sides and a speechmapping delta gain.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    [DataContract]
    public class InstrumentGainAdjusterOutput : IInstrumentGainAdjusterOutput
    {
        [DataMember]
        public TrimmerActionResult TrimmerActionResult { get; set; }

        [DataMember]
        public Sideable<bool> FeedbackLimitApplied { get; set; }

        [DataMember]
        public Sideable<bool> PinchedTubeDetected { get; set; }

        [DataMember]
        public Sideable<bool> HighFrequencyHighAdjustmentDetected { get; set; }

        [DataMember]
        public StrictSide[] SidesAffected { get; set; }

        /// <summary>
        /// Has no DataMember, so DataContractSerializer skips it, and a deserialized output leaves
        /// it null.
        /// </summary>
        public Sideable<Spectrum> SpeechmappingDeltaGain { get; set; }
    }
}
