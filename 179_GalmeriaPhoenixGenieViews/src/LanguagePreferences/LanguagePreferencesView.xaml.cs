/*
 * Tab panel view built from its XAML markup.
 */
namespace Galmeria.Phoenix.GenieViews.LanguagePreferences
{
    public partial class LanguagePreferencesView : Galmeria.Phoenix.CommonUI.TabPanelViewBase
    {
        public LanguagePreferencesView()
        {
            // Without this call, the XAML-declared controls never exist.
            this.InitializeComponent();
        }
    }
}
