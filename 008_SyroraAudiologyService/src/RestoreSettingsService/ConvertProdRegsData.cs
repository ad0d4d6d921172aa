using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    /// <summary>
    /// Carries the per-side instrument selection and the system setup to be converted. Copy leaves
    /// null members null.
    /// </summary>
    public class ConvertProdRegsData : AudiologyDataContractBase<ConvertProdRegsData>
    {
        /// <summary>
        /// Gets or sets the instrument for which the fitting data is to be exported to a file.
        /// </summary>
        public Sideable<InstrumentSelectionData> InstrumentSelection { get; set; }

        /// <summary>
        /// Gets or sets the conversion of a system setup.
        /// </summary>
        public SystemProdRegs HISystemConfiguration { get; set; }

        /// <summary>
        /// Return full copy, including several pointer type data.
        /// </summary>
        /// <returns></returns>
        public override ConvertProdRegsData Copy()
        => new ConvertProdRegsData
        {
            Id = this.Id,
            InstrumentSelection = this.InstrumentSelection?.CopySideable(),
            HISystemConfiguration = this.HISystemConfiguration?.Copy(),
        };
    }
}
