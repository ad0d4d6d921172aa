/*
 * Plain object whose property names match the main view's bindings, filled with fixed values and
 * with commands that do nothing, showing the result screen.
 */
using System.Windows;
using Phoenix.Bootstrapper;
using Phoenix.Mvvm;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;

namespace Phoenix.BrandBootstrapper
{
    public class MainViewDesignData
    {
        /// <summary>
        /// Every view-state flag is set to Collapsed except IsResultState, so a view bound to these
        /// flags shows only its result content.
        /// </summary>
        public MainViewDesignData()
        {
            this.IsModifyRemoveRepairState = System.Windows.Visibility.Collapsed;
            this.IsOptionsState = System.Windows.Visibility.Collapsed;
            this.IsFeatureSelectionState = System.Windows.Visibility.Collapsed;
            this.IsInstallingState = System.Windows.Visibility.Collapsed;
            this.IsNotInstallingState = System.Windows.Visibility.Collapsed;
            this.IsFinishedState = System.Windows.Visibility.Collapsed;
            // Result is the one screen flag set to Visible; to show another screen, set that
            // screen's flag to Visible and this one to Collapsed.
            this.IsResultState = System.Windows.Visibility.Visible;
            this.IsLicenseState = System.Windows.Visibility.Collapsed;
            // Each command wraps an empty lambda in a RelayCommand, so invoking any of them has no
            // effect.
            this.CancelCommand = new RelayCommand(
                    () => {}
            );
            this.IsResultAvailable = System.Windows.Visibility.Visible;
            this.OpenLicenseAgreementCommand = new RelayCommand(
                () => {}
            );
            this.BackCommand = new RelayCommand(
                () => { }
            );
            this.NextCommand = new RelayCommand(
                () => { }
            );
            this.OptionsCommand = new RelayCommand(
                () => { }
            );
            this.CloseCommand = new RelayCommand(
                () => { }
            );
            this.RestartCommand = new RelayCommand(
                () => { }
            );
            // Restart and result are both shown as available, so the restart controls appear on
            // the result screen.
            this.IsRestartAvailable = System.Windows.Visibility.Visible;
            this.IsLicenseAccepted = true;
            // The three entries cover three combinations: nothing set, IsSelected only, and both
            // CanSelect and IsSelected; any property left unset keeps FeatureSelection's own
            // default.
            this.RequiredFeatureSelections =  new List<FeatureSelection>()
                    {
                        new FeatureSelection()
                        {
                            Name = "Optional Feature One",
                        },
                        new FeatureSelection()
                        {
                            Name = "Optional Feature Two",
                            IsSelected = true
                        },
                        new FeatureSelection()
                        {
                            Name = "Optional Feature Three",
                            CanSelect = true,
                            IsSelected = true
                        }
                    };
            // The optional list repeats the same three combinations as the required list.
            this.OptionalFeatureSelections =  new List<FeatureSelection>()
                    {
                        new FeatureSelection()
                        {
                            Name = "Optional Feature One",
                        },
                        new FeatureSelection()
                        {
                            Name = "Optional Feature Two",
                            IsSelected = true
                        },
                        new FeatureSelection()
                        {
                            Name = "Optional Feature Three",
                            CanSelect = true,
                            IsSelected = true
                        }
                    };
            // Entries with the keys "Succeeded" and "Failed" are mixed, so both outcomes appear in
            // the list; ResultKey is a plain string, not an enum.
            this.FeatureResults = new List<InstallationResult>()
                    {
                        new InstallationResult()
                        {
                            ResultKey = "Succeeded",
                            Message = "Microsoft .NET Framework 4.5.2 Redistributable"
                        },
                        new InstallationResult()
                        {
                            ResultKey = "Failed",
                            Message = "Genie"
                        },
                        new InstallationResult()
                        {
                            ResultKey = "Succeeded",
                            Message = "Genie2"
                        }
                    };
            // FinishedResult is a separate single result, apart from the per-feature list.
            this.FinishedResult = new InstallationResult()
                {
                    ResultKey = "Succeeded",
                    Message = "Genie successfully installed!"
                };
            // Each Market constructor looks up its translated name through the string provider, so
            // building this object calls that provider twice.
            this.Markets = new List<Market> { new Market("en-GB"), new Market("pl-PL") };
            // Last() picks the second market, so "pl-PL" starts out selected.
            this.SelectedMarket = this.Markets.Last();
            this.LanguageSelectionDescription = "In Genie 2 all languages will be available.";
            this.ModifyCommand = new RelayCommand(
                () => {}
            );
            this.UninstallCommand = new RelayCommand(
                () => {}
            );
            this.RepairCommand = new RelayCommand(
                () => {}
            );
            this.InstallLocation = @"SomeFolder";
            this.BrowseCommand = new RelayCommand(
                () => {}
            );
        }
        /// <summary>
        /// These are plain auto-properties with no change notification, so values assigned after
        /// construction do not reach existing bindings.
        /// </summary>
        public Visibility IsModifyRemoveRepairState { get; set; }
        public Visibility IsOptionsState { get; set; }
        public Visibility IsFeatureSelectionState { get; set; }

        public Visibility IsInstallingState { get; set; }
        public Visibility IsNotInstallingState { get; set; }

        public Visibility IsFinishedState { get; set; }
        public Visibility IsResultState { get; set; }
        public Visibility IsLicenseState { get; set; }

        public ICommand CancelCommand { get; set; }
        public Visibility IsResultAvailable { get; set; }

        public ICommand OpenLicenseAgreementCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public ICommand OptionsCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand RestartCommand { get; set; }
        public Visibility IsRestartAvailable { get; set; }
        public bool IsLicenseAccepted { get; set; }
        public IEnumerable<FeatureSelection> RequiredFeatureSelections { get; set; }
        public IEnumerable<FeatureSelection> OptionalFeatureSelections { get; set; }
        public IEnumerable<InstallationResult> FeatureResults { get; set; }
        public InstallationResult FinishedResult { get; set; }
        /// <summary>
        /// Markets has no setter, so only the constructor can assign the list.
        /// </summary>
        public IEnumerable<Market> Markets { get; }
        public bool HasMultipleMarkets { get; set; }
        public Market? SelectedMarket { get; set; }
        /// <summary>
        /// LanguageSelectionDescription is also get-only and is fixed in the constructor.
        /// </summary>
        public string LanguageSelectionDescription { get; }

        public ICommand InstallCommand { get; set; }
        public ICommand ModifyCommand { get; set; }
        public ICommand UninstallCommand { get; set; }
        public ICommand RepairCommand { get; set; }

        // Options view state

        public string InstallLocation { get; set; }
        public ICommand BrowseCommand { get; set; }

    }
}
