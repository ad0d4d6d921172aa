using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.TransformationEngine
{
    /// <summary>
    /// Parameter object for exporting one side's fitting data. Copy duplicates each reference-typed
    /// member through its own Copy, so a copy can be changed without touching the original; members
    /// that are null stay null.
    /// </summary>
    public class ExportDeviceDataParameters : AudiologyDataContractBase<ExportDeviceDataParameters>
    {
        /// <summary>
        /// Gets or sets the patient whose fitting data is to be exported to a hearing device.
        /// </summary>
        public ClinicalPatientData ClinicalPatient { get; set; }

        /// <summary>
        /// Gets or sets the instrument for which the fitting data is to be exported to a file.
        /// </summary>
        public InstrumentSelectionData InstrumentSelection { get; set; }

        /// <summary>
        /// Gets or sets the instrument setup for which the fitting data is to be exported to a file.
        /// </summary>
        public HIProdRegs HIProdRegs { get; set; }

        /// <summary>
        /// Gets or sets the end user settings for which the fitting data is to be exported to a file.
        /// </summary>
        public DictionaryProperty EndUserSettings { get; set; }

        /// <summary>
        /// Gets or sets the Id of the persisted Fitting associated with the device being exported to.
        /// </summary>
        public System.Guid FittingId { get; set; }

        /// <summary>
        /// Gets or sets the fitting software version associated with the persisted Fitting associated with the device being exported to.
        /// </summary>
        public SoftwareVersion PersistedFittingSoftwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the side for import (if both - left has used for both).
        /// </summary>
        public StrictSide Side { get; set; }

        /// <summary>
        /// Return full copy, including several pointer type data.
        /// </summary>
        /// <returns></returns>
        public override ExportDeviceDataParameters Copy() =>
            new ExportDeviceDataParameters
            {
                Id = this.Id,
                ClinicalPatient = this.ClinicalPatient?.Copy(),
                InstrumentSelection = this.InstrumentSelection?.Copy(),
                HIProdRegs = this.HIProdRegs?.Copy(),
                EndUserSettings = (DictionaryProperty)this.EndUserSettings?.Copy(),
                FittingId = this.FittingId,
                PersistedFittingSoftwareVersion = this.PersistedFittingSoftwareVersion?.Copy(),
                Side = this.Side,
            };
    }
}
