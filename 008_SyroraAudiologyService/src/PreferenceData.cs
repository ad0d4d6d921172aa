/*
 * Holds practitioner preferences as a service data contract: pediatric age groups plus default
 * rationales, tubing, tinnitus noise type and several feature flags. It can be built straight from
 * HcpPreferenceData through an implicit conversion, and duplicated with Copy.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService
{
    public class PreferenceData : AudiologyDataContractBase<PreferenceData>
    {
        public PediatricAgeGroup[] PediatricAgeGroup { get; set; }
        public bool DataLoggingEnabled { get; set; }
        public string DefaultTinnitusNoiseType { get; set; }
        public bool ShowClassicFeedbackLimits { get; set; }
        public String AdultDefaultRationale { get; set; }
        public String AdultDefaultSPUPRationale { get; set; }
        public String ChildDefaultRationale { get; set; }
        public bool AssignTelecoilProgramAsP2 { get; set; }
        public string DefaultTubing { get; set; }

        /// <summary>
        /// Delegates to ToPreferenceData, so a null HcpPreferenceData converts to null instead of
        /// throwing.
        /// </summary>
        public static implicit operator PreferenceData(HcpPreferenceData preferences)
        {
            return preferences.ToPreferenceData();
        }
        /// <summary>
        /// Each age group goes through PediatricAgeGroup.Copy, so the new array and its groups are
        /// separate objects from the originals; a null array stays null.
        /// </summary>
        public override PreferenceData Copy()
        {
            return new PreferenceData
            {
                PediatricAgeGroup = this.PediatricAgeGroup?.Select(x => x.Copy()).ToArray(),
                DataLoggingEnabled = this.DataLoggingEnabled,
                DefaultTinnitusNoiseType = DefaultTinnitusNoiseType,
                ShowClassicFeedbackLimits = this.ShowClassicFeedbackLimits,
                AdultDefaultRationale = this.AdultDefaultRationale,
                AdultDefaultSPUPRationale = this.AdultDefaultSPUPRationale,
                ChildDefaultRationale = this.ChildDefaultRationale,
                AssignTelecoilProgramAsP2 = this.AssignTelecoilProgramAsP2,
                DefaultTubing = this.DefaultTubing
            };
        }
    }
}
