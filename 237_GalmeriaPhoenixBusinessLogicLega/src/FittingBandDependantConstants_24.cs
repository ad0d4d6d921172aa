/*
 * Registers, as a singleton, the per-pair gain-step tables for a 24-band fitting, resolved by
 * LegalizerConstants when 24 bands are requested.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    [ExportAttribute(new[] { typeof(IFittingBandDependantConstants) }, IsSingleton = true)]
    internal class FittingBandDependantConstants_24 : FittingBandDependantConstantsBase
    {
        public override int FittingBands => 24;

        [ImportingConstructor]
        public FittingBandDependantConstants_24()
        {
            // Each array holds 23 values, one fewer than the 24 bands.
            constants.Add("DeltaG", new double[] { 0, 5, 5, 5, 5, 5, 8, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 });
            constants.Add("DeltaGRiteDome", new double[] { 10, 10, 10, 15, 35, 35, 35, 17.5, 17.5, 17.5, 17.5, 17.5, 17.5, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 });
        }
    }
}
