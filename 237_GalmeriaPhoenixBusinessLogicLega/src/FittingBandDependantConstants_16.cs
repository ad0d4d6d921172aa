/*
 * Registers, as a singleton, the per-pair gain-step tables for a 16-band fitting under the names
 * looked up by LegalizerConstants.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    [ExportAttribute(new[] { typeof(IFittingBandDependantConstants) }, IsSingleton = true)]
    internal class FittingBandDependantConstants_16 : FittingBandDependantConstantsBase
    {
        public override int FittingBands => 16;

        [ImportingConstructor]
        public FittingBandDependantConstants_16()
        {
            // Each array holds 15 values, one fewer than the 16 bands.
            constants.Add("DeltaG", new double[] { 0, 5, 5, 5, 5, 5, 8, 20, 20, 20, 20, 20, 20, 20, 20 });
            constants.Add("DeltaGRiteDome", new double[] { 10, 10, 10, 15, 35, 35, 35, 35, 35, 35, 20, 20, 20, 20, 20 });
        }
    }
}
