using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.TransformationEngine
{
    /// <summary>
    /// Two-sided counterpart of ExportDeviceDataParameters: each per-ear member is a Sideable
    /// holding a left and a right value. ClinicalPatient, FittingSoftwareVersion and OfficeClientId
    /// are shared by both sides. In Copy, HIProdRegs and PersistedFittingSoftwareVersion are copied
    /// per side with Select, where a null side stays null. FittingId is mapped with an identity
    /// Select, since a Guid is a value type and needs no deeper copy. OfficeClientId is a string
    /// and is assigned as it stands.
    /// </summary>
    public class ExportSideableDeviceDataParameters : AudiologyDataContractBase<ExportSideableDeviceDataParameters>
    {
        /// <summary>
        /// Gets or sets the patient whose fitting data is to be exported to a hearing device.
        /// </summary>
        public ClinicalPatientData ClinicalPatient { get; set; }

        /// <summary>
        /// Gets or sets the instrument for which the fitting data is to be exported to a file.
        /// </summary>
        public Sideable<InstrumentSelectionData> InstrumentSelection { get; set; }

        /// <summary>
        /// Gets or sets the instrument setup for which the fitting data is to be exported to a file.
        /// </summary>
        public Sideable<HIProdRegs> HIProdRegs { get; set; }

        /// <summary>
        /// Gets or sets the end user settings for which the fitting data is to be exported to a file.
        /// </summary>
        public Sideable<DictionaryProperty> EndUserSettings { get; set; }

        /// <summary>
        /// Gets or sets the Id of the persisted Fitting associated with the device being exported to.
        /// </summary>
        public Sideable<System.Guid> FittingId { get; set; }

        /// <summary>
        /// Gets or sets the fitting software version associated with the persisted Fitting associated with the device being exported to.
        /// </summary>
        public Sideable<SoftwareVersion> PersistedFittingSoftwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the fitting software version, which is used to evaluate the current version being used. Not used if the added to next line have set to 0.0.0.0.
        /// </summary>
        public SoftwareVersion FittingSoftwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the OfficeClientId, which is used to fetch the office client, the export will be send to. Only used for exporting to cloud.
        /// </summary>
        public string OfficeClientId { get; set; }

        /// <summary>
        /// Return full copy, including several pointer type data.
        /// </summary>
        /// <returns></returns>
        public override ExportSideableDeviceDataParameters Copy() =>
            new ExportSideableDeviceDataParameters
            {
                Id = this.Id,
                ClinicalPatient = this.ClinicalPatient?.Copy(),
                InstrumentSelection = InstrumentSelection?.CopySideable(),
                HIProdRegs = HIProdRegs?.Select(x => x?.Copy()),
                EndUserSettings = EndUserSettings?.CopySideable(),
                FittingId = FittingId?.Select(x => x),
                PersistedFittingSoftwareVersion = PersistedFittingSoftwareVersion?.Select(x => x?.Copy()),
                FittingSoftwareVersion = this.FittingSoftwareVersion?.Copy(),
                OfficeClientId = OfficeClientId,
            };
    }
}
