/*
 * Reports how many fitting bands an instrument uses, taken as the length of the fitting center
 * frequency array that the prescribe context computes from the constants model and configuration.
 * Has16Bands and Has24Bands compare that count against fixed sizes.
 */
using Syrora.MpConfig;

using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IFittingBandsProvider), IsSingleton = true)]
    public class FittingBandsProvider : IFittingBandsProvider
    {
        private readonly IQueryConstantsModel queryConstantsModel;
        [ImportingConstructor]
        public FittingBandsProvider(IQueryConstantsModel queryConstantsModel)
        {
            this.queryConstantsModel = queryConstantsModel;
        }

        public int GetFittingBands(HipcConfiguration hipcConfiguration, IPrescribeContext prescribeContext)
        {
            // Each call recomputes the frequency array; nothing is cached, so repeated band checks
            // repeat the lookup.
            return prescribeContext.FittingCenterFrequencies(queryConstantsModel, hipcConfiguration).Length;
        }

        public bool Has16Bands(HipcConfiguration hipcConfiguration, IPrescribeContext prescribeContext)
        {
            // A count other than 16 or 24 makes both checks false.
            return GetFittingBands(hipcConfiguration, prescribeContext) == 16;
        }

        public bool Has24Bands(HipcConfiguration hipcConfiguration, IPrescribeContext prescribeContext)
        {
            return GetFittingBands(hipcConfiguration, prescribeContext) == 24;
        }
    }
}
