using System;
using System.Collections.Generic;
using System.Text;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.CrossCutting;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.CrossCutting.TermsAndConditions
{
    /// <summary>
    /// The ViewModel for Terms and Conditions view
    /// </summary>
    [Export(typeof(TermsAndConditionsViewModel), IsSingleton = false)]
    public class TermsAndConditionsViewModel : PhoenixViewModelBase
    {
        private readonly IThirdPartyLicenseProvider thirdPartyLicenseProvider;

        /// <summary>
        /// Gets Terms And Conditions text
        /// </summary>
        [LanguageChangeAware]
        public string TermsAndConditions
        {
            get => GetBackingValue<string>(nameof(TermsAndConditions));
            set => SetBackingValue(value, nameof(TermsAndConditions));
        }

        /// <summary>
        /// Initializes a new instance of the TermsAndConditionsViewModel class
        /// </summary>
        /// <param name="viewModelSupport">An instance of the view model support. This will often be a CompositionPart</param>
        /// <param name="thirdPartyLicenseProvider"><see cref="IThirdPartyLicenseProvider"/>Provides third party licenses.</param>
        [ImportingConstructor]
        public TermsAndConditionsViewModel(IViewModelSupport viewModelSupport, IThirdPartyLicenseProvider thirdPartyLicenseProvider)
            : base(viewModelSupport)
        {
            this.thirdPartyLicenseProvider = thirdPartyLicenseProvider;
        }

        /// <summary>
        /// Called once by the view after the view model is loaded but before any view initialization is done when the
        /// viewmodel is set to the view as its data context or the view is loaded.
        /// Intended for use in deferring heavier work until after the view has been created and laid out. Any complex logic that requires background processing should be performed in an OnInitializationComplete method.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Built once here, so the text reflects the language at initialization; the property
            // is marked LanguageChangeAware so it can be refreshed on a language change.
            TermsAndConditions = GetTermsAndConditionsText();
        }

        /// <inheritdoc/>
        protected override void AddCommands()
        {
            base.AddCommands();
            // Close is always enabled; it only sets DialogResult, which ends the dialog.
            Commands.Add(new UICommand(ExecuteClose, () => true) { Id = "Close", LabelKey = "String.Common.Command.Close.Label" });
        }

        /// <summary>
        /// Specifies what to do when executing the close command
        /// </summary>
        private void ExecuteClose()
        {
            DialogResult = true;
        }

        private string GetTermsAndConditionsText()
        {
            var termsAndConditions = GetLocalizedString("String.TermsAndConditions.Body");
            if (thirdPartyLicenseProvider.TryGetLicenses(out var licenses))
            {
                // The license block is appended straight after the body with no separator, so any
                // spacing must come from the localized body text.
                return $"{termsAndConditions}{GenerateLicensesText(licenses)}";
            }

            // When the provider reports no licenses, the body is shown alone and no license header
            // appears.
            return termsAndConditions;
        }

        private string GenerateLicensesText(IEnumerable<ThirdPartyLicense> licenses)
        {
            // The template takes three placeholders in this order: package name, license name,
            // license link; changing the argument order below breaks every line.
            var licenseLocalizationTemplate = GetLocalizedString("String.TermsAndConditions.ThirdParty.Template.Format(NupkgName.LicenseName.LicenseUri)");
            var licensesText = new StringBuilder();
            // The header is written even when the license list is empty, as long as TryGetLicenses
            // returned true.
            licensesText.AppendLine(GetLocalizedString("String.TermsAndConditions.ThirdParty.Header"));
            foreach (var thirdPartyLicense in licenses)
            {
                licensesText.AppendLine(string.Format(licenseLocalizationTemplate,
                    thirdPartyLicense.PackageName,
                    thirdPartyLicense.LicenseName,
                    thirdPartyLicense.LicenseLink));
            }

            return licensesText.ToString();
        }
    }
}
