/*
 * Password protection preference panel view, built either without arguments or from a view model
 * locator passed to its base, and reporting its view model's help identifier as its own.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.PasswordProtectionPreferences
{
    [Export(typeof(PasswordProtectionPreferencesView))]
    public partial class PasswordProtectionPreferencesView : PreferencePanelView, Application.ApplicationCore.IHelpProvider
    {
        // PasswordProtectionPreferencesModule's view factory creates the panel and sets its view model
        public PasswordProtectionPreferencesView()
        {
        }

        [ImportingConstructor]
        public PasswordProtectionPreferencesView(
            IViewModelLocator viewModelLocator)
            : base(viewModelLocator)
        {
        }

        /// <summary>
        /// ViewModel is read on every call, so it must already be set when help is requested.
        /// </summary>
        public string HelpId => this.ViewModel.HelpId;
    }
}
