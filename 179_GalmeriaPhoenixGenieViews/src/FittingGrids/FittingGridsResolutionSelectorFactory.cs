/*
 * Supplies the fitting gain grid's settings to the shared selector factory base: the unit, the
 * reduced trimmer name "Collapsed16Gain", the full trimmer name "Gain", and both preference paths
 * with their stored values. It is exported as a singleton, so the fitting grid resolution and
 * every selector view model share one instance and one event subscription state.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    [Export(typeof(IFittingGridsResolutionSelectorFactory<FittingGridsResolutionSelectorFactory>), IsSingleton = true)]
    public class FittingGridsResolutionSelectorFactory :
        GridsResolutionSelectorFactoryBase<FittingGridsResolutionSelectorFactory>
    {
        [ImportingConstructor]
        public FittingGridsResolutionSelectorFactory(
            IViewModelSupport viewModelSupport,
            Lazy<BusinessLogic.TrimmerManager.ITrimmerManager> trimmerManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IFittingSupport> fittingSupport)
            : base(viewModelSupport, trimmerManager, selectionSupport, preferenceManager, fittingSupport)
        {
        }

        public override string Unit => "Gain";
        public override string TrimmerReducedName =>"Collapsed16Gain";
        public override string TrimmerFullName => "Gain";
        /// <summary>
        /// Values come from the two preference classes, the same ones the selector view model uses,
        /// so both sides agree; maximum is 0 in the three-band preference but 1 in the reduced one,
        /// so the pairs must not be swapped.
        /// </summary>
        public override PreferencePath PreferencePath3Bands => 
            FittingGridsResolutionPreferences3.BandResolutionPath;
        public override int ThreeBandsPreferenceSelected => 
            FittingGridsResolutionPreferences3.Bands3Resolution;
        public override int MaxBandsPreferenceSelectedInThreePreference => 
            FittingGridsResolutionPreferences3.BandsMaxResolution;
        public override PreferencePath PreferencePathReducedBands =>
            FittingGridsResolutionPreferencesReduced.BandResolutionPath;
        public override int ReducedBandsPreferenceSelected => 
            FittingGridsResolutionPreferencesReduced.BandsReducedResolution;
        public override int MaxBandsPreferenceSelectedInReducedPreference => 
            FittingGridsResolutionPreferencesReduced.BandsMaxResolution;
    }
}
