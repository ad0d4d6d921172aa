/*
 * Translates the user's choice among the resolution commands into preference writes. Subclasses
 * supply the preference paths and the values that stand for each choice. The command Ids handled
 * here are the ones GridsResolutionSelectorFactoryBase.GetResolutionCommands yields, so the two
 * switch on matching strings.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    public abstract class GridsResolutionSelectorViewModelBase : PhoenixViewModelBase
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;

        public abstract PreferencePath PreferencePath3Bands { get; }
        public abstract int ThreeBandsPreferenceSelected { get; }
        public abstract int MaxBandsPreferenceSelectedInThreePreference { get; }

        public abstract PreferencePath PreferencePathReducedBands { get; }
        public abstract int ReducedBandsPreferenceSelected { get; }
        public abstract int MaxBandsPreferenceSelectedInReducedPreference { get; }

        protected GridsResolutionSelectorViewModelBase(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager)
            : base(viewModelSupport)
        {
            this.preferenceManager = preferenceManager;
        }

        public UICommandCollection ResolutionCommands { get; set; }

        /// <summary>
        /// False while ResolutionCommands is unset or empty, which hides the selector.
        /// </summary>
        public bool IsVisible => ResolutionCommands != null && ResolutionCommands.Any();

        public void OnCommandExecute()
        {
            // Enumerable.Single throws unless exactly one command is checked. The check marks must
            // therefore already reflect the new choice before this runs.
            var cmd = ResolutionCommands.Single(c => c.IsChecked).Id;
            switch (cmd)
            {
                case "FittingBands.Resolution.3":
                    preferenceManager.Value.SetPreference(PreferencePath3Bands, ThreeBandsPreferenceSelected);
                    break;
                // Selecting reduced or maximum also moves the three-band preference off its
                // selected value, so the three-band option no longer reads as checked.
                case "FittingBands.Resolution.Reduced":
                    preferenceManager.Value.SetPreference(PreferencePathReducedBands, ReducedBandsPreferenceSelected);
                    preferenceManager.Value.SetPreference(PreferencePath3Bands, MaxBandsPreferenceSelectedInThreePreference);
                    break;
                case "FittingBands.Resolution.Max_24":
                    preferenceManager.Value.SetPreference(PreferencePathReducedBands, MaxBandsPreferenceSelectedInReducedPreference);
                    preferenceManager.Value.SetPreference(PreferencePath3Bands, MaxBandsPreferenceSelectedInThreePreference);
                    break;
                // With no reduced trimmer, only the three-band preference exists to change. Any
                // unrecognised Id writes nothing.
                case "FittingBands.Resolution.Max_16":
                    preferenceManager.Value.SetPreference(PreferencePath3Bands, MaxBandsPreferenceSelectedInThreePreference);
                    break;
            }
        }
    }
}
