/*
 * Builds fitting grids for the three GridName layouts. Each call pairs the requested layout with a
 * fixed set of trimmer configurations and hands both to the injected FittingGrid.Factory delegate.
 * Every layout has three rows, for MPO, gain and compression, in that order. Only the MPO row sets
 * CanBeHidden.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    [Export(typeof(IFittingGridFactory), IsSingleton = false)]
    public class FittingGridFactoryGenie : IFittingGridFactory
    {
        private readonly FittingGrid.Factory fittingGridFactory;

        [ImportingConstructor]
        public FittingGridFactoryGenie(FittingGrid.Factory fittingGridFactory)
        {
            this.fittingGridFactory = fittingGridFactory;
        }

        /// <summary>
        /// The layout value is passed through unchanged alongside its configurations. Any other
        /// value, including an integer cast to GridName that names no member, throws
        /// ArgumentException with the value in its message.
        /// </summary>
        public FittingGrid Create(GridName trimmerConfigType)
        {
            switch (trimmerConfigType)
            {
                case GridName.Full:
                    return fittingGridFactory(trimmerConfigType, FullTrimmerConfiguration);
                case GridName.Collapsed:
                    return fittingGridFactory(trimmerConfigType, CollapsedTrimmerConfigurations);
                case GridName.Reduced:
                    return fittingGridFactory(trimmerConfigType, ReducedTrimmerConfigurations);
                default:
                    throw new ArgumentException($"The {nameof(trimmerConfigType)} ({trimmerConfigType}) was not recognized");
            }
        }

        /// <summary>
        /// These getters build a new array and new configuration objects on every read, so no two
        /// grids share configuration instances.
        /// </summary>
        private static TrimmerConfiguration[] CollapsedTrimmerConfigurations => new[]
        {
            new TrimmerConfiguration { FullTrimmerName = "CollapsedMPO", TrimmerName = "CollapsedMPO", CollapsedTrimmerName = "CollapsedMPO", CanBeHidden = true },
            new TrimmerConfiguration { FullTrimmerName = "CollapsedGain", TrimmerName = "CollapsedGain", CollapsedTrimmerName = "CollapsedGain" },
            new TrimmerConfiguration { FullTrimmerName = "CollapsedCompression", TrimmerName = "CollapsedCompression", CollapsedTrimmerName = "CollapsedCompression" }
        };

        /// <summary>
        /// Reduced rows use the Collapsed16 names for FullTrimmerName and TrimmerName but keep the
        /// plain collapsed names. For example, Collapsed16Gain has CollapsedTrimmerName set to
        /// CollapsedGain.
        /// </summary>
        private static TrimmerConfiguration[] ReducedTrimmerConfigurations => new[]
        {
            new TrimmerConfiguration { FullTrimmerName = "Collapsed16MPO", TrimmerName = "Collapsed16MPO", CollapsedTrimmerName = "CollapsedMPO", CanBeHidden = true },
            new TrimmerConfiguration { FullTrimmerName = "Collapsed16Gain", TrimmerName = "Collapsed16Gain", CollapsedTrimmerName = "CollapsedGain" },
            new TrimmerConfiguration { FullTrimmerName = "Collapsed16Compression", TrimmerName = "Collapsed16Compression", CollapsedTrimmerName = "CollapsedCompression" }
        };

        /// <summary>
        /// Across all three layouts each row keeps the same CollapsedTrimmerName (CollapsedMPO,
        /// CollapsedGain, CollapsedCompression), so every layout maps onto the collapsed set.
        /// </summary>
        private static TrimmerConfiguration[] FullTrimmerConfiguration => new[]
        {
            new TrimmerConfiguration { FullTrimmerName = "MPO", TrimmerName = "MPO", CollapsedTrimmerName = "CollapsedMPO", CanBeHidden = true },
            new TrimmerConfiguration { FullTrimmerName = "Gain", TrimmerName = "Gain", CollapsedTrimmerName = "CollapsedGain" },
            new TrimmerConfiguration { FullTrimmerName = "Compression", TrimmerName = "Compression", CollapsedTrimmerName = "CollapsedCompression" }
        };
    }
}
