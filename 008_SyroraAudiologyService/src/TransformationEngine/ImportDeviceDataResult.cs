using System.Collections.Generic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.TransformationEngine
{
    /// <summary>
    /// Result of an import: per-side instrument selection and fitting ids, one system configuration
    /// for both sides, and the list of conflicting binaural settings.
    /// </summary>
    public class ImportDeviceDataResult : AudiologyDataContractBase<ImportDeviceDataResult>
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
        public SystemProdRegs HISystemConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the Id of the persisted Fitting associated with the device being exported to.
        /// </summary>
        public Sideable<System.Guid> FittingId { get; set; }

        /// <summary>
        /// Gets the conflicting settings parameter's Id.
        /// </summary>
        public List<BinauralSettingsType> Conflicts { get; set; }

        /// <summary>
        /// Return full copy, including several pointer type data.
        /// </summary>
        /// <returns></returns>
        public override ImportDeviceDataResult Copy()
        {
            var result = new ImportDeviceDataResult();
            result.Id = Id;
            result.ClinicalPatient = this.ClinicalPatient?.Copy();
            result.InstrumentSelection = InstrumentSelection?.CopySideable();
            result.HISystemConfiguration = this.HISystemConfiguration?.Copy();

            // Guid values need no deep copy, but a new Sideable is built so the copy and the
            // original never share one FittingId object. This copies only Left and Right, so any
            // other member of Sideable is not carried over.
            if (FittingId != null)
            {
                result.FittingId = new Sideable<System.Guid>
                {
                    Left = FittingId.Left,
                    Right = FittingId.Right,
                };
            }

            // Conflicts is copied into a new list, so adding to or removing from the copy leaves
            // the original list unchanged. The elements are added as they stand, and a null list
            // stays null.
            if (Conflicts != null)
            {
                result.Conflicts = new List<BinauralSettingsType>();
                result.Conflicts.AddRange(Conflicts);
            }

            return result;
        }
    }
}
