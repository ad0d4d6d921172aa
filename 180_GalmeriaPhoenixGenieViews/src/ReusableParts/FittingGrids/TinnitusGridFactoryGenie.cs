/*
 * Builds tinnitus grids the way FittingGridFactoryGenie builds fitting grids, but each GridName
 * layout holds a single trimmer configuration. That configuration is passed, together with the
 * layout, to the injected TinnitusGrid.Factory delegate. No row sets CanBeHidden, and unrecognized
 * layouts throw ArgumentException.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds;

namespace Galmeria.Phoenix.GenieViews.ReusableParts.FittingGrids
{
    [Export(typeof(ITinnitusGridFactory), IsSingleton = false)]
    public class TinnitusGridFactoryGenie : ITinnitusGridFactory
    {
        /// <summary>
        /// Holds the TinnitusGrid.Factory delegate, which each Create call invokes once with the
        /// layout and its configuration array.
        /// </summary>
        private readonly TinnitusGrid.Factory fittingGridFactory;

        [ImportingConstructor]
        public TinnitusGridFactoryGenie(TinnitusGrid.Factory fittingGridFactory)
        {
            this.fittingGridFactory = fittingGridFactory;
        }

        /// <summary>
        /// Reduced maps to the ReducedTrimmerConfiguration property, whose name is singular, unlike
        /// the fitting grid factory's property. Any value other than the three members throws.
        /// </summary>
        public TinnitusGrid Create(GridName trimmerConfigType)
        {
            switch (trimmerConfigType)
            {
                case GridName.Full:
                    return fittingGridFactory(trimmerConfigType, FullTrimmerConfiguration);
                case GridName.Collapsed:
                    return fittingGridFactory(trimmerConfigType, CollapsedTrimmerConfigurations);
                case GridName.Reduced:
                    return fittingGridFactory(trimmerConfigType, ReducedTrimmerConfiguration);
                default:
                    throw new ArgumentException($"The {nameof(trimmerConfigType)} ({trimmerConfigType}) was not recognized");
            }
        }

        /// <summary>
        /// Each getter returns a new one-element array on every read.
        /// </summary>
        private static TrimmerConfiguration[] CollapsedTrimmerConfigurations => new[]
        {
            new TrimmerConfiguration { FullTrimmerName = "CollapsedFilterSettingsStore", TrimmerName = "CollapsedFilterSettingsStore", CollapsedTrimmerName = "CollapsedFilterSettingsStore" },
        };

        /// <summary>
        /// The reduced row's full and trimmer names are Collapsed16ShapingLevel, while its
        /// collapsed name is CollapsedFilterSettingsStore, the same collapsed name used by all
        /// three layouts.
        /// </summary>
        private static TrimmerConfiguration[] ReducedTrimmerConfiguration => new[]
        {
            new TrimmerConfiguration { FullTrimmerName = "Collapsed16ShapingLevel", TrimmerName = "Collapsed16ShapingLevel", CollapsedTrimmerName = "CollapsedFilterSettingsStore" },
        };

        private static TrimmerConfiguration[] FullTrimmerConfiguration => new[]
        {
            new TrimmerConfiguration { FullTrimmerName = "FilterSettingsStore", TrimmerName = "FilterSettingsStore", CollapsedTrimmerName = "CollapsedFilterSettingsStore" },
        };
    }
}
