namespace Galmeria.Phoenix.GenieViews.VerifitBinauralSoundFieldAssist
{
    using System;

    using JetBrains.Annotations;

    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.Verifit;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Provides UI logic for the VerifitBinauralSoundFieldAssistView.
    /// </summary>
    [Export(typeof(VerifitBinauralSoundFieldAssistGenieViewModel), IsSingleton = false)]
    [UsedImplicitly]
    public class VerifitBinauralSoundFieldAssistGenieViewModel : VerifitBinauralSoundFieldAssistViewModel
    {
        /// <summary>
        /// Initializes a new instance of the VerifitBinauralSoundFieldAssistGenieViewModel class
        /// </summary>
        /// <param name="viewModelSupport">The view model support</param>
        /// <param name="verifitConfigurator">Verifit welcome flow support</param>
        /// <param name="clfsManager">The CLFS manager</param>
        /// <param name="fittingSupport">The fitting support</param>
        [ImportingConstructor]
        public VerifitBinauralSoundFieldAssistGenieViewModel(IViewModelSupport viewModelSupport,
            Lazy<IVerifitConfigurationFlow> verifitConfigurator,
            Lazy<IClfsManager> clfsManager, Lazy<IFittingSupport> fittingSupport)
            : base(viewModelSupport, verifitConfigurator, clfsManager, fittingSupport)
        {
        }

        /// <summary>
        /// Gets the inline text for Venting when headphone is selected.
        /// </summary>
        public string InlineText { get; protected set; }

        /// <inheritdoc/>
        protected override bool IsSkipPreferred => this.IsFeatureEnabled(FeatureName.Zentatra);

        /// <inheritdoc/>
        protected override void UpdateMessages()
        {
            // The two branches use differently ordered resource keys: with the toggle on the mode
            // comes last ("Message.{Mode}"), with it off it comes before "Message". Each mode
            // therefore needs strings in both forms while the toggle exists.
            if (this.IsFeatureEnabled(FeatureName.Zentatra))
            {
                this.InlineText = this.GetLocalizedString($"String.VerifitBinauralSoundFieldAssist.InlineBanner.{this.Mode}");
                this.Message = this.GetLocalizedString($"String.VerifitBinauralSoundFieldAssist.Message.{this.Mode}");
            }
            else
            {
                this.Message = this.GetLocalizedString($"String.VerifitBinauralSoundFieldAssist.{this.Mode}.Message");
                // The title is only set in the legacy branch, and as a resolver, so the string is
                // looked up when the title is read rather than now; with the toggle on, the title
                // is left as it was.
                this.TitleResolver = () => this.GetLocalizedString($"String.VerifitBinauralSoundFieldAssist.{this.Mode}.Title");
            }
        }
    }
}
