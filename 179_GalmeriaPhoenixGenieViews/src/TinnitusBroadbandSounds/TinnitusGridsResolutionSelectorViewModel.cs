/*
 * Adapts the shared grids resolution selector base to tinnitus grids. The resolution commands come
 * from a tinnitus-specific factory, and the preference paths come from the tinnitus three-band and
 * reduced-band preference definitions. The factory is subscribed to events together with the view
 * model and unsubscribed only when the view model is cleaned up after closing. Initialize builds
 * the command collection after the base setup, passing the base's OnCommandExecute as the handler
 * the factory wires to each command.
 */
using System;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Configuration;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.FittingGrids;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    [Export(typeof(TinnitusGridsResolutionSelectorViewModel), IsSingleton = false)]
    public class TinnitusGridsResolutionSelectorViewModel : GridsResolutionSelectorViewModelBase
    {
        private readonly Lazy<IFittingGridsResolutionSelectorFactory<TinnitusGridsResolutionSelectorFactory>> tinnitusGridsResolutionSelectorFactory;

        [ImportingConstructor]
        public TinnitusGridsResolutionSelectorViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IFittingGridsResolutionSelectorFactory<TinnitusGridsResolutionSelectorFactory>> tinnitusGridsResolutionSelectorFactory,
            Lazy<IPreferenceManager> preferenceManager)
            : base(viewModelSupport, preferenceManager)
        {
            this.tinnitusGridsResolutionSelectorFactory = tinnitusGridsResolutionSelectorFactory;
        }

        public override void Initialize()
        {
            base.Initialize();

            ResolutionCommands = new UICommandCollection(tinnitusGridsResolutionSelectorFactory.Value.GetResolutionCommands(OnCommandExecute));
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            tinnitusGridsResolutionSelectorFactory.Value.SubscribeToEvents();
        }
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            tinnitusGridsResolutionSelectorFactory.Value.UnsubscribeFromEvents();
        }
        public override PreferencePath PreferencePath3Bands
        {
            get { return TinnitusGridsResolutionPreferences3.BandResolutionPath; }
        }

        /// <summary>
        /// Fixed indices given to the base, the same for both preference paths: 0 is the three-band
        /// selection and 1 the maximum-band selection.
        /// </summary>
        public override int ThreeBandsPreferenceSelected
        {
            get { return 0; }
        }

        public override int MaxBandsPreferenceSelectedInThreePreference
        {
            get { return 1; }
        }

        public override PreferencePath PreferencePathReducedBands
        {
            get { return TinnitusGridsResolutionPreferencesReduced.BandResolutionPath; }
        }

        public override int ReducedBandsPreferenceSelected
        {
            get { return 0; }
        }

        public override int MaxBandsPreferenceSelectedInReducedPreference
        {
            get { return 1; }
        }
    }
}
