/*
 * Holds a patient's clinical inputs (age, gender, audiometry, audiograms, real-ear data,
 * personalization rules and the chosen method) as serializable data-contract members, and builds a
 * copy of itself for the base class's deep-copy contract. Callers reach Copy either directly or
 * through IDeepCopy, whose explicit implementation in the base class forwards to this override.
 */
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService
{
    /// <summary>
    /// Only properties marked DataMember take part in DataContract serialization, so a new property
    /// needs the attribute to be serialized.
    /// </summary>
    [DataContract]
    public class ClinicalPatientData : AudiologyDataContractBase<ClinicalPatientData>
    {
        [DataMember]
        public int AgeInMonths { get; set; }

        //Punch-In-Audiometry
        [DataMember]
        public Audiometry Audiometry { get; set; }

        [DataMember]
        public Sideable<ClientExperience> Experience { get; set; }

        [DataMember]
        public string FittingRationaleId { get; set; }

        [DataMember]
        public GenderId Gender { get; set; }

        [DataMember]
        public Sideable<AudiogramSet> MeasuredAudiograms { get; set; }

        /// <summary>
        /// Copy builds a new array by calling Copy on each rule, so the array may be null but every
        /// element in it is dereferenced.
        /// </summary>
        [DataMember]
        public PersonalizationRule[] PersonalizationRules { get; set; }

        [DataMember]
        public Sideable<RealEarData> RealEarData { get; set; }

        [DataMember]
        public string LanguageCode { get; set; }

        /// <summary>
        /// Bone conduction ABR correction, can be localized from <see cref="PersonalizationContextData.CorrectionSets"/>. Format Hz: mdB.
        /// </summary>
        [DataMember]
        public Spectrum ABRCorrections { get; set; }

        [DataMember]
        public InSituAudiometryData InSituAudiometry { get; set; }


        /// <summary>
        /// Flag indicating if BC Audiogram to be excluded from personalization.
        /// </summary>
        [DataMember]
        public Sideable<bool> IsBCAudiogramExcluded { get; set; }


        /// <summary>
        /// Flag indicating if TS is used.
        /// </summary>
        [DataMember]
        public Sideable<bool> HasSSD { get; set; }

        /// <summary>
        /// Audible contrast data.
        /// </summary>
        [DataMember]
        public AudibleContrastThresholdData AudibleContrastThreshold { get; set; }

        /// <summary>
        /// User selected personalization method.
        /// </summary>
        [DataMember]
        public PersonalizationMethod SelectedPersonalizationMethod { get; set; }



        /// <summary>
        /// Every reference-typed member is read with null propagation, so a null property stays
        /// null in the result instead of throwing; value types and strings are assigned directly.
        /// </summary>
        public override ClinicalPatientData Copy()
        {
            // Experience, IsBCAudiogramExcluded and HasSSD go through Select with an identity
            // projection, while MeasuredAudiograms and RealEarData use CopySideable.
            return new ClinicalPatientData
            {
                AgeInMonths = AgeInMonths,
                Audiometry = Audiometry?.Copy(),
                Experience = Experience?.Select(x => x),
                FittingRationaleId = FittingRationaleId,
                Gender = Gender,
                MeasuredAudiograms = MeasuredAudiograms?.CopySideable(),
                PersonalizationRules = PersonalizationRules?.Select(x => x.Copy()).ToArray(),
                RealEarData = RealEarData?.CopySideable(),
                LanguageCode = LanguageCode,
                ABRCorrections = ABRCorrections?.Copy(),
                InSituAudiometry = InSituAudiometry?.Copy(),
                IsBCAudiogramExcluded = IsBCAudiogramExcluded?.Select(x => x),
                HasSSD = HasSSD?.Select(x => x),
                AudibleContrastThreshold = AudibleContrastThreshold?.Copy(),
                SelectedPersonalizationMethod = SelectedPersonalizationMethod,
            };
        }
    }
}
