using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    /// <summary>
    /// Source or destination payload for replicating settings from one instrument to another. It
    /// holds the shared patient, preferences, system setup and fitting control state, the per-side
    /// end user settings, and the record of programs a target cannot support. Copy gives each
    /// member its own copy, so what one replication pass changes does not reach the other data set.
    /// Null members stay null.
    /// </summary>
    public class CopyInstrumentConfigurationData : AudiologyDataContractBase<CopyInstrumentConfigurationData>
    {
        /// <summary>
        /// Gets or sets the instrument for which the fitting data is to be exported to a file.
        /// </summary>
        public Sideable<InstrumentSelectionData> InstrumentSelection { get; set; }

        /// <summary>
        /// Gets or sets the initial instrument setup with all new regs defaulted.
        /// </summary>
        public SystemProdRegs HISystemConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the fitting control state.
        /// </summary>
        public FittingControlState FittingControlState { get; set; }

        /// <summary>
        /// Gets or sets the patient whose fitting data is to be exported to a hearing device.
        /// </summary>
        public ClinicalPatientData ClinicalPatient { get; set; }

        /// <summary>
        /// Gets or sets the preferences.
        /// </summary>
        public PreferenceData PreferenceData { get; set; }

        /// <summary>
        /// Gets or sets the end user settings for which the fitting data is to be exported to a file.
        /// </summary>
        public Sideable<DictionaryProperty> EndUserSettings { get; set; }

        /// <summary>
        /// Gets or sets the data for non shared end user settings, i.e. tinnitus music preference and signal indicator.
        /// </summary>
        public Sideable<NonSharedEndUserSettings> NonSharedEndUserSettings { get; set; }

        /// <summary>
        /// Gets or sets the data for incompatible programs, i.e. removed programs and select session settings.
        /// </summary>
        public IncompatibleProgramsData IncompatibleProgramsData { get; set; }

        /// <summary>
        /// Return full copy, including several pointer type data.
        /// </summary>
        /// <returns></returns>
        public override CopyInstrumentConfigurationData Copy()
        => new CopyInstrumentConfigurationData
        {
            Id = this.Id,
            InstrumentSelection = this.InstrumentSelection?.CopySideable(),
            HISystemConfiguration = this.HISystemConfiguration?.Copy(),
            FittingControlState = this.FittingControlState?.Copy(),
            ClinicalPatient = this.ClinicalPatient?.Copy(),
            PreferenceData = this.PreferenceData?.Copy(),
            EndUserSettings = this.EndUserSettings?.CopySideable(),
            NonSharedEndUserSettings = NonSharedEndUserSettings?.CopySideable(),
            IncompatibleProgramsData = this.IncompatibleProgramsData?.Copy(),
        };
    }
}
