/*
 * Configures the single shared resolution selector for tinnitus grids. It tells the base class
 * which unit and which trimmer names back the reduced and full grids, and which preference paths
 * and stored values mean three, reduced or maximum bands. The view model reads its resolution
 * flags, such as ShowReducedFittingBands and Show3CollapsedFittingBands, from this instance.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.FittingGrids;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    [Export(typeof(IFittingGridsResolutionSelectorFactory<TinnitusGridsResolutionSelectorFactory>), IsSingleton = true)]
    public class TinnitusGridsResolutionSelectorFactory : GridsResolutionSelectorFactoryBase<TinnitusGridsResolutionSelectorFactory>
    {
        [ImportingConstructor]
        public TinnitusGridsResolutionSelectorFactory(IViewModelSupport viewModelSupport, Lazy<ITrimmerManager> trimmerManager, Lazy<ISelectionSupport> selectionSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IFittingSupport> fittingSupport)
            : base(viewModelSupport, trimmerManager, selectionSupport, preferenceManager, fittingSupport)
        {
        }

        public override string Unit { get; } = "Tinnitus";
        public override string TrimmerReducedName { get; } = "Collapsed16ShapingLevel";
        public override string TrimmerFullName { get; } = "FilterSettingsStore";

        /// <summary>
        /// Both preferences use the same split: 0 selects the smaller band set (three or reduced)
        /// and 1 selects maximum bands.
        /// </summary>
        public override PreferencePath PreferencePath3Bands => TinnitusGridsResolutionPreferences3.BandResolutionPath;
        public override int ThreeBandsPreferenceSelected => TinnitusGridsResolutionPreferences3.Bands3Resolution;
        public override int MaxBandsPreferenceSelectedInThreePreference => TinnitusGridsResolutionPreferences3.BandsMaxResolution;
        public override PreferencePath PreferencePathReducedBands => TinnitusGridsResolutionPreferencesReduced.BandResolutionPath;
        public override int ReducedBandsPreferenceSelected => TinnitusGridsResolutionPreferencesReduced.BandsReducedResolution;
        public override int MaxBandsPreferenceSelectedInReducedPreference => TinnitusGridsResolutionPreferencesReduced.BandsMaxResolution;
    }
}
