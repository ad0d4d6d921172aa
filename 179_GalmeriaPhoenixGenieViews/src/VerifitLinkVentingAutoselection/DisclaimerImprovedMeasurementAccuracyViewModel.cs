namespace Galmeria.Phoenix.GenieViews.VerifitLinkVentingAutoselection
{
    using System;

    using JetBrains.Annotations;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Preferences;
    using Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitLinkVentingAutoselection;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Disclaimer View Model
    /// </summary>
    [Export(typeof(DisclaimerImprovedMeasurementAccuracyViewModel), IsSingleton = false)]
    [UsedImplicitly]
    public class DisclaimerImprovedMeasurementAccuracyViewModel : DisclaimerImprovedMeasurementAccuracyViewModelBase
    {
        /// <summary>
        /// Creates a new instance of DisclaimerImprovedMeasurementAccuracyViewModel class
        /// </summary>
        /// <param name="viewModelSupport">The ViewModelSupport</param>
        /// <param name="preferenceManager">Manages user preferences</param>
        [ImportingConstructor]
        public DisclaimerImprovedMeasurementAccuracyViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager) : base(viewModelSupport, preferenceManager)
        {
        }

        /// <inheritdoc />
        protected override void AddCommands()
        {
            // The base commands are added first so that, when the toggle is on, the suppress
            // command follows them in the command list rather than displacing them.
            base.AddCommands();

            // Zentatra addition of the SuppressDialogCommand
            if (IsFeatureEnabled(FeatureName.Zentatra))
            {
                // Only this view model adds the suppress command, and only with the Zentatra toggle
                // on; with it off, the dialog offers only the commands the base class adds.
                this.Commands.Add(this.SuppressDialogCommand);
            }
        }
    }
}
