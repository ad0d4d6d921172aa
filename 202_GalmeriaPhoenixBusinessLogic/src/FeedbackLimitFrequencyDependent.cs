/*
 * Holds feedback-limit state in two serializable objects, one with limit spectra and one with a
 * gain modifier's strategy, state range and original gain. Each Copy calls its class's copy
 * constructor, which copies nested objects through their own Copy methods and falls back to
 * default initialization when given null.
 */
using System;
using System.Runtime.Serialization;
// using Galmeria.Phoenix.BusinessLogic.Executables;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Phoenix.BusinessLogic
{
    // subphase-specific data (e.g. for feedback suppression in the HI)
    [DataContract]
    [SessionDataContract]
    public class FeedbackLimitHIData : IGenericDataObject
    {
        [DataMember]
        public Spectrum MeasuredLimitOriginal { get; set; }

        /// <summary>
        /// Excluded from the data contract, unlike MeasuredLimitOriginal, so this spectrum and
        /// PredictedLimit are not carried through serialization.
        /// </summary>
        [IgnoreDataMember]
        public Spectrum MeasuredLimitModified { get; set; }

        [IgnoreDataMember]
        public Spectrum PredictedLimit { get; set; }

        public IGenericDataObject Copy()
        {
            return new FeedbackLimitHIData(this);
        }

        /// <summary>
        /// Starts every spectrum with empty arrays rather than null, so a fresh object holds zero
        /// frequency points.
        /// </summary>
        private void Initialize()
        {
            MeasuredLimitOriginal = new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() };
            MeasuredLimitModified = new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() };
            PredictedLimit = new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() };
        }


        public FeedbackLimitHIData()
        {
            Initialize();
        }
        public FeedbackLimitHIData(FeedbackLimitHIData other)
        {
            if (other == null)
            {
                Initialize();
                return;
            }

            // A null spectrum in the source stays null here, instead of becoming empty as it would
            // in Initialize.
            MeasuredLimitOriginal = other.MeasuredLimitOriginal?.Copy();
            MeasuredLimitModified = other.MeasuredLimitModified?.Copy();
            PredictedLimit = other.PredictedLimit?.Copy();
        }
    }



    // program-specific data
    [DataContract]
    [SessionDataContract]
    public class FeedbackLimitProgramData : IGenericDataObject
    {
        /// <summary>
        /// SameFitting and Legacy are aliases sharing the values of ReduceGainCanTrimToOriginalGain
        /// (1) and None (0), so they compare equal to those members; only the two originals carry
        /// EnumMember.
        /// </summary>
        [DataContract]
        public enum ModifierStrategies
        {
            [EnumMember]
            None,
            [EnumMember]
            ReduceGainCanTrimToOriginalGain,
            SameFitting = ReduceGainCanTrimToOriginalGain,
            Legacy = None,
        }

        [DataMember]
        public ModifierStrategies ModifierStrategy { get; set; }

        [DataMember]
        public bool IsModifying { get; set; }

        [DataMember]
        public int ModifierStateMin { get; set; }

        [DataMember]
        public int ModifierStateMax { get; set; }

        [DataMember]
        public int ModifierState { get; set; }
        


        [DataMember]
        public MatrixDoubleProdRegs GainOriginal { get; set; }

        public IGenericDataObject Copy()
        {
            return new FeedbackLimitProgramData(this);
        }

        /// <summary>
        /// Only the strategy is set; IsModifying stays false, the three state ints stay 0 and
        /// GainOriginal stays null.
        /// </summary>
        private void Initialize()
        {
            ModifierStrategy = ModifierStrategies.None;
        }

        public FeedbackLimitProgramData()
        {
            Initialize();
        }
        public FeedbackLimitProgramData(FeedbackLimitProgramData other)
        {
            if (other == null)
            {
                Initialize();
                return;
            }

            ModifierStrategy = other.ModifierStrategy;
            IsModifying = other.IsModifying;
            ModifierStateMin = other.ModifierStateMin;
            ModifierStateMax = other.ModifierStateMax;
            ModifierState = other.ModifierState;
            // A null gain matrix stays null; the other members are value types assigned directly.
            GainOriginal = other.GainOriginal?.Copy();
        }
    }
}
