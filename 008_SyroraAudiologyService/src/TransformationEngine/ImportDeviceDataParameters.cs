using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.HalDataTypes;

namespace Syrora.AudiologyService.TransformationEngine
{
    /// <summary>
    /// Input for importing device data per side. Copy gives a new Sideable for InstrumentSelection
    /// and for DeviceData, so a copy can be changed without touching the caller's instance; a null
    /// member stays null.
    /// </summary>
    public class ImportDeviceDataParameters : AudiologyDataContractBase<ImportDeviceDataParameters>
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
        /// Gets or sets the device data to be transformed.
        /// </summary>
        public Sideable<DeviceData> DeviceData { get; set; }

        /// <summary>
        /// Return full copy, including several pointer type data.
        /// </summary>
        /// <returns></returns>
        public override ImportDeviceDataParameters Copy() =>
            new ImportDeviceDataParameters
            {
                Id = this.Id,
                ClinicalPatient = this.ClinicalPatient?.Copy(),
                InstrumentSelection = InstrumentSelection?.CopySideable(),
                DeviceData = this.DeviceData?.CopySideable(),
            };
    }
}
