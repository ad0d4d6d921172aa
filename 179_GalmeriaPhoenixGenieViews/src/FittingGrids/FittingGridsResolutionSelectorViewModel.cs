/*
 * View model for the fitting grid resolution selector. Its commands come from the shared singleton
 * factory, with the base class's OnCommandExecute as the callback each command runs. The factory's
 * event subscription follows this view model's lifetime: it subscribes when this view model
 * subscribes, and unsubscribes only in CleanupAfterClosing. The preference overrides repeat the
 * factory's values from the same two constant classes.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
	[Export(typeof (FittingGridsResolutionSelectorViewModel), IsSingleton = false)]
	public class FittingGridsResolutionSelectorViewModel : GridsResolutionSelectorViewModelBase
	{
        private readonly Lazy<IFittingGridsResolutionSelectorFactory<FittingGridsResolutionSelectorFactory>> fittingGridsResolutionSelectorFactory;

        [ImportingConstructor]
        public FittingGridsResolutionSelectorViewModel(IViewModelSupport viewModelSupport,
            Lazy<IFittingGridsResolutionSelectorFactory<FittingGridsResolutionSelectorFactory>> fittingGridsResolutionSelectorFactory,
            Lazy<IPreferenceManager> preferenceManager)
            : base(viewModelSupport, preferenceManager)
		{
            this.fittingGridsResolutionSelectorFactory = fittingGridsResolutionSelectorFactory;
		}

        public override void Initialize()
        {
            base.Initialize();

            // Built after base.Initialize, so the base is set up before OnCommandExecute can be
            // wired into the commands.
            ResolutionCommands = new UICommandCollection(
                fittingGridsResolutionSelectorFactory.Value.GetResolutionCommands(OnCommandExecute));
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.fittingGridsResolutionSelectorFactory.Value.SubscribeToEvents();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // Unsubscribing here rather than in an UnsubscribeFromEvents override keeps the
            // factory subscribed until the view is closed.
            this.fittingGridsResolutionSelectorFactory.Value.UnsubscribeFromEvents();
        }

        /// <summary>
        /// Must match the factory's overrides, which is why both read
        /// FittingGridsResolutionPreferences3 and FittingGridsResolutionPreferencesReduced.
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
