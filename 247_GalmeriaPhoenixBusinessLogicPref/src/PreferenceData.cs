/*
 * Holds preference settings for a data contract serializer and defines value equality over them.
 * Equals(PreferenceData) returns early for the same instance or a null argument, then runs a chain
 * of && comparisons that stops at the first mismatch. Arrays go through ArrayEquals, and the
 * nested RationaleSet and Spectrum values go through RationalesEqual and ABRCorrectionsEqual,
 * which use the same null rules before comparing their own arrays. CurrentPassword,
 * PediatricAgeGroup, ApplicationPreference, DefaultTinnitusNoiseType, AudiometryTransducer,
 * AudiometryMethod and MeasurementUnit are serialized but not compared, so instances that differ
 * only in these count as equal.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.PreferenceManager
{
    [DataContract]
    public class PreferenceData : IEquatable<PreferenceData>
    {
        [DataMember]
        public string[] AvailableTubings { get; set; }

        [DataMember]
        public string DefaultTubing { get; set; }

        [DataMember]
        public int DefaultAgeInMonths { get; set; }

        [DataMember]
        public string DefaultLanguage { get; set; }

        [DataMember]
        public LanguageCategoryId DefaultLanguageCategory { get; set; }

        [DataMember]
        public RationaleSet DefaultRationaleSet { get; set; }

        [DataMember]
        public string CurrentPassword { get; set; }

        [DataMember]
        public int DefaultPasswordDuration { get; set; }

        [DataMember]
        public bool DataLoggingEnabled { get; set; }

        [DataMember]
        public bool InstrumentErrorLoggingEnabled { get; set; }

        [DataMember]
        public PediatricAgeGroup[] PediatricAgeGroup { get; set; }

        [DataMember]
        public string ApplicationPreference { get; set; }

        [DataMember]
        public string[] AvailableTinnitusNoiseTypes { get; set; }

        [DataMember]
        public string DefaultTinnitusNoiseType { get; set; }

        [DataMember]
        public string AudiometryTransducer { get; set; }

        [DataMember]
        public string AudiometryMethod { get; set; }

        [DataMember]
        public string MeasurementUnit { get; set; }

        [DataMember]
        public Spectrum ABRCorrections { get; set; }

        [DataMember]
        public bool AssignTelecoilProgramAsP2 { get; set; }

        [DataMember]
        public bool IsPediatricFittingModeAllowed { get; set; }

        [DataMember]
        public bool ShowPediatricPanelAtLeastOnce { get; set; }

        [DataMember]
        public bool ShowClassicFeedbackLimits { get; set; }

        /// <summary>
        /// Members with an explicit Order are written after all members without one, which are
        /// sorted alphabetically. Among themselves they follow rising Order, so these three come
        /// last, in this sequence.
        /// </summary>
        [DataMember(Order=210)]
        public int RemSoftInputLevel { get; set; }
        [DataMember(Order=220)]
        public int RemLoudInputLevel { get; set; }
        [DataMember(Order = 230)]
        public bool KeepMinimizedProbeGuide { get; set; }

        public bool Equals(PreferenceData other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // PreferenceData defines no == operator, so this is a plain null reference check. It
            // is also reached when Equals(object) passes null for an argument of another type.
            if (other == null)
            {
                return false;
            }

            // A new property affects equality only if it gets a term here. Arrays must use the
            // helpers, because == on an array compares references.
            return ArrayEquals(AvailableTubings, other.AvailableTubings) &&
                DefaultTubing == other.DefaultTubing &&
                DefaultAgeInMonths == other.DefaultAgeInMonths &&
                DefaultLanguage == other.DefaultLanguage &&
                DefaultLanguageCategory == other.DefaultLanguageCategory &&
                RationalesEqual(DefaultRationaleSet, other.DefaultRationaleSet) &&
                DefaultPasswordDuration == other.DefaultPasswordDuration &&
                DataLoggingEnabled == other.DataLoggingEnabled &&
                InstrumentErrorLoggingEnabled == other.InstrumentErrorLoggingEnabled &&
                ArrayEquals(AvailableTinnitusNoiseTypes, other.AvailableTinnitusNoiseTypes) &&
                ABRCorrectionsEqual(ABRCorrections, other.ABRCorrections) &&
                AssignTelecoilProgramAsP2 == other.AssignTelecoilProgramAsP2 &&
                IsPediatricFittingModeAllowed == other.IsPediatricFittingModeAllowed &&
                ShowPediatricPanelAtLeastOnce == other.ShowPediatricPanelAtLeastOnce &&
                ShowClassicFeedbackLimits == other.ShowClassicFeedbackLimits &&
                RemSoftInputLevel == other.RemSoftInputLevel &&
                RemLoudInputLevel == other.RemLoudInputLevel &&
                KeepMinimizedProbeGuide == other.KeepMinimizedProbeGuide;
        }

        /// <summary>
        /// Two null arrays are equal, and a null array never equals a non-null one, even an empty
        /// one. Otherwise the elements are compared pairwise in order with the element type's
        /// default equality. For example, {"a","b"} and {"b","a"} give false, and null against new
        /// string[0] also gives false.
        /// </summary>
        static bool ArrayEquals<T>(T[] i1, T[] i2)
        {
            if (ReferenceEquals(i1, i2))
            {
                return true;
            }

            if (i1 == null || i2 == null)
            {
                return false;
            }

            if (i1.Length != i2.Length)
            {
                return false;
            }

            return i1.SequenceEqual(i2);
        }

        /// <summary>
        /// A null set equals only another null set. Otherwise the three available-rationale arrays
        /// must match in order, and the three default rationales must be equal under ==.
        /// </summary>
        static bool RationalesEqual(RationaleSet rationaleSet1, RationaleSet rationaleSet2)
        {
            if (ReferenceEquals(rationaleSet1, rationaleSet2))
            {
                return true;
            }

            if (rationaleSet1 == null || rationaleSet2 == null)
            {
                return false;
            }

            return
                ArrayEquals(rationaleSet1.AdultAvailableRationales, rationaleSet2.AdultAvailableRationales) &&
                ArrayEquals(rationaleSet1.AdultSPUPAvailableRationales, rationaleSet2.AdultSPUPAvailableRationales) &&
                ArrayEquals(rationaleSet1.ChildAvailableRationales, rationaleSet2.ChildAvailableRationales) &&
                rationaleSet1.AdultDefaultRationale == rationaleSet2.AdultDefaultRationale &&
                rationaleSet1.AdultDefaultSPUPRationale == rationaleSet2.AdultDefaultSPUPRationale &&
                rationaleSet1.ChildDefaultRationale == rationaleSet2.ChildDefaultRationale;
        }

        /// <summary>
        /// A null Spectrum equals only another null. Otherwise Frequencies and Values must each
        /// match element by element in the same order.
        /// </summary>
        static bool ABRCorrectionsEqual(Spectrum abrCorrections1, Spectrum abrCorrections2)
        {
            if (ReferenceEquals(abrCorrections1, abrCorrections2))
            {
                return true;
            }

            if (abrCorrections1 == null || abrCorrections2 == null)
            {
                return false;
            }

            return
                ArrayEquals(abrCorrections1.Frequencies, abrCorrections2.Frequencies) &&
                ArrayEquals(abrCorrections1.Values, abrCorrections2.Values);
        }

        /// <summary>
        /// The as cast yields null for a null argument or an object of any other type, and the
        /// typed overload turns that null into false.
        /// </summary>
        public override bool Equals(object other)
        {
            return Equals(other as PreferenceData);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
