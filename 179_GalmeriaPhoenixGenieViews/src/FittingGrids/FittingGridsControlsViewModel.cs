/*
 * Holds two mutually exclusive toggles that decide whether the fitting grids show the
 * compression-ratio row or the MPO row, and stores each toggle's state as a preference. Initialize
 * writes the starting values into the preferences, and AddCommands creates checked commands that
 * use the same starting values, so the preferences and the toggles begin in agreement. Each toggle
 * handler clears the other toggle when it becomes checked, so at most one of the two preferences
 * ends up true.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    [Export(new[] { typeof(FittingGridsControlsViewModel) }, IsSingleton = false)]
    public class FittingGridsControlsViewModel : PhoenixViewModelBase
    {
        // Shared by Initialize and AddCommands so the stored preference and the command's check
        // mark start equal.
        private const bool CompressionRatioInitialValueWhenEnteringTool = false;
        private const bool MPOInitialValueWhenEnteringTool = true;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private UICommand toggleCompressionRatioCommand;
        private UICommand toggleMPOCommand;

        // False when the feature toggle kept AddCommands from adding anything, which hides the
        // controls.
        public bool IsVisible => ControlCommands != null && ControlCommands.Any();
        public UICommandCollection ControlCommands { get; set; } = new UICommandCollection();

        [ImportingConstructor]
        public FittingGridsControlsViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager) : base(viewModelSupport)
        {
            this.preferenceManager = preferenceManager;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Runs on every Initialize, so any earlier choice is overwritten with compression off
            // and MPO on.
            preferenceManager.Value.SetPreference(FittingGridsControlsPreferencePaths.ShowCompressionRatioPath, CompressionRatioInitialValueWhenEnteringTool);
            preferenceManager.Value.SetPreference(FittingGridsControlsPreferencePaths.ShowMPOPath, MPOInitialValueWhenEnteringTool);
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Without this feature neither command is created, and both command fields stay null.
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.ShowMPO))
            {
                toggleCompressionRatioCommand = new UICommand(ExecuteToggleCompressionRatio)
                {
                    Id = "FittingGridsControlsViewModel.ToggleCompressionRatio",
                    LabelKey = "String.FittingGrids.RowHeader.CompressionRatio",
                    IsChecked = CompressionRatioInitialValueWhenEnteringTool
                };
                ControlCommands.Add(toggleCompressionRatioCommand);

                toggleMPOCommand = new UICommand(ExecuteToggleMPO)
                {
                    Id = "FittingGridsControlsViewModel.ToggleMPO",
                    LabelKey = "String.FittingGrids.RowHeader.MPO",
                    IsChecked = MPOInitialValueWhenEnteringTool
                };
                ControlCommands.Add(toggleMPOCommand);
            }
        }

        private void ExecuteToggleCompressionRatio()
        {
            // Example: with MPO checked, checking compression sets MPO false and calls
            // ExecuteToggleMPO. That call skips its own branch because MPO is now unchecked, and
            // it writes MPO false. Control then returns here and writes compression true. Clearing
            // the other flag before the call is what stops the two handlers from calling each
            // other without end.
            if (toggleCompressionRatioCommand.IsChecked)
            {
                toggleMPOCommand.IsChecked = false;
                ExecuteToggleMPO();
            }

            preferenceManager.Value.SetPreference(FittingGridsControlsPreferencePaths.ShowCompressionRatioPath, toggleCompressionRatioCommand.IsChecked);
        }

        private void ExecuteToggleMPO()
        {
            // Mirror of ExecuteToggleCompressionRatio: turning MPO on clears compression and
            // stores false for it before MPO is stored.
            if (toggleMPOCommand.IsChecked)
            {
                toggleCompressionRatioCommand.IsChecked = false;
                ExecuteToggleCompressionRatio();
            }

            preferenceManager.Value.SetPreference(FittingGridsControlsPreferencePaths.ShowMPOPath, toggleMPOCommand.IsChecked);
        }
    }
}
