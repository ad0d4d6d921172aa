/*
 * Holds a set of preference values as a serializable data contract, including defaults, rationale
 * names, audiometry choices, REM input levels and per-age-group pediatric settings. Each member
 * carries a DataMember order that fixes its place in serialized output and a DataDictionary entry
 * naming the version it is valid from. Copy builds a new instance in which strings and simple
 * values are assigned, while ABRCorrections and each PediatricAgeGroup element are duplicated
 * through their own Copy methods instead of being shared by reference.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// The class-level DataDictionary sets Sensitivity.None for the type, and only CurrentPassword
    /// overrides it with Sensitivity.General on its own attribute.
    /// </summary>
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [DataContract]
    public class HcpPreferenceData
    {
        /// <summary>
        /// Order values rise in steps of ten from here to KeepMinimizedProbeGuide at 230, and
        /// serialized output follows that ascending Order.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public string DefaultTubing { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public string DefaultLanguage { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public LanguageCategoryId DefaultLanguageCategory { get; set; }

        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public string AdultDefaultRationale { get; set; }

        /// <summary>
        /// At Order 45 this member is written between AdultDefaultRationale (40) and
        /// ChildDefaultRationale (50), the one value outside the steps of ten.
        /// </summary>
        [DataMember(Order = 45)]
        [DataDictionary(ValidFrom = "20.2")]
        public string AdultDefaultSPUPRationale { get; set; }

        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "20.2")]
        public string ChildDefaultRationale { get; set; }

        /// <summary>
        /// Despite its General sensitivity, Copy still carries this value into the new instance
        /// like any other string.
        /// </summary>
        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.General)]
        public string CurrentPassword { get; set; }

        [DataMember(Order = 70)]
        [DataDictionary(ValidFrom = "20.2")]
        public int DefaultPasswordDuration { get; set; }

        [DataMember(Order = 80)]
        [DataDictionary(ValidFrom = "20.2")]
        public PediatricAgeGroup[] PediatricAgeGroup { get; set; }

        [DataMember(Order = 90)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool DataLoggingEnabled { get; set; }

        [DataMember(Order = 100)]
        [DataDictionary(ValidFrom = "20.2")]
        public string ApplicationPreference { get; set; }

        [DataMember(Order = 110)]
        [DataDictionary(ValidFrom = "20.2")]
        public string DefaultTinnitusNoiseType { get; set; }

        [DataMember(Order = 120)]
        [DataDictionary(ValidFrom = "20.2")]
        public string AudiometryTransducer { get; set; }

        [DataMember(Order = 130)]
        [DataDictionary(ValidFrom = "20.2")]
        public string AudiometryMethod { get; set; }

        [DataMember(Order = 140)]
        [DataDictionary(ValidFrom = "20.2")]
        public string MeasurementUnit { get; set; }

        /// <summary>
        /// Copied with ?.Copy(), so a null ABRCorrections stays null in the result instead of
        /// throwing.
        /// </summary>
        [DataMember(Order = 150)]
        [DataDictionary(ValidFrom = "22.1", Comment = "removed SpectrumWithUnit property")]
        public Spectrum ABRCorrections { get; set; }

        [DataMember(Order = 160)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool AssignTelecoilProgramAsP2 { get; set; }

        [DataMember(Order = 170)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool IsPediatricFittingModeAllowed { get; set; }

        [DataMember(Order = 180)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool ShowPediatricPanelAtLeastOnce { get; set; }

        [DataMember(Order = 190)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool ShowClassicFeedbackLimits { get; set; }

        [DataMember(Order = 200)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool InstrumentErrorLoggingEnabled { get; set; }

        /// <summary>
        /// The REM input levels are plain ints with no range check here, so any value, including
        /// zero or a negative one, is stored and copied unchanged.
        /// </summary>
        [DataMember(Order = 210)]
        [DataDictionary(ValidFrom = "22.2")]
        public int RemSoftInputLevel { get; set; }

        [DataMember(Order = 220)]
        [DataDictionary(ValidFrom = "22.2")]
        public int RemLoudInputLevel { get; set; }

        [DataMember(Order = 230)]
        [DataDictionary(ValidFrom = "24.1")]
        public bool KeepMinimizedProbeGuide { get; set; }

        /// <summary>
        /// Every member is transferred: the initializer assigns all of them but PediatricAgeGroup,
        /// which is handled after it, and strings can be shared because they are immutable.
        /// </summary>
        public HcpPreferenceData Copy()
        {
            var result = new HcpPreferenceData
            {
                DefaultTubing = DefaultTubing,
                DefaultLanguage = DefaultLanguage,
                CurrentPassword = CurrentPassword,
                DefaultPasswordDuration = DefaultPasswordDuration,
                DefaultLanguageCategory = DefaultLanguageCategory,
                AdultDefaultRationale = AdultDefaultRationale,
                AdultDefaultSPUPRationale = AdultDefaultSPUPRationale,
                ChildDefaultRationale = ChildDefaultRationale,
                DataLoggingEnabled = DataLoggingEnabled,
                InstrumentErrorLoggingEnabled = InstrumentErrorLoggingEnabled,
                ApplicationPreference = ApplicationPreference,
                DefaultTinnitusNoiseType = DefaultTinnitusNoiseType,
                AudiometryTransducer = AudiometryTransducer,
                AudiometryMethod = AudiometryMethod,
                MeasurementUnit = MeasurementUnit,
                ABRCorrections = ABRCorrections?.Copy(),
                AssignTelecoilProgramAsP2 = AssignTelecoilProgramAsP2,
                IsPediatricFittingModeAllowed = IsPediatricFittingModeAllowed,
                ShowPediatricPanelAtLeastOnce = ShowPediatricPanelAtLeastOnce,
                ShowClassicFeedbackLimits = ShowClassicFeedbackLimits,
                RemSoftInputLevel = RemSoftInputLevel,
                RemLoudInputLevel = RemLoudInputLevel,
                KeepMinimizedProbeGuide = KeepMinimizedProbeGuide,
            };

            // A null source array stays null in the copy rather than becoming empty, while a
            // zero-length array yields a new zero-length array.
            if (PediatricAgeGroup != null)
            {
                int dataLength = PediatricAgeGroup.Length;
                // A fresh array of the same length means replacing an element in the copy leaves
                // the source array untouched.
                result.PediatricAgeGroup = new PediatricAgeGroup[dataLength];

                for (var i = 0; i < dataLength; i++)
                {
                    // Each element goes through PediatricAgeGroup.Copy, which also copies its
                    // OsnPreferences and DnnPreferences, and since Copy is called directly every
                    // element must be non-null.
                    result.PediatricAgeGroup[i] = PediatricAgeGroup[i].Copy();
                }
            }
            else
            {
                result.PediatricAgeGroup = null;
            }

            return result;
        }
    }
}
