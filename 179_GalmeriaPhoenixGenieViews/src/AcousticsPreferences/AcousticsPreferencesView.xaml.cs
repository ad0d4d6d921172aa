/*
 * Tab panel view that only loads its XAML layout when constructed.
 */
using Galmeria.Phoenix.CommonUI;

 namespace Galmeria.Phoenix.GenieViews.AcousticsPreferences
{
    /// <summary>
    /// Interaction logic for AcousticsPreferencesView.xaml
    /// </summary>
    public partial class AcousticsPreferencesView : TabPanelViewBase
    {
        public AcousticsPreferencesView()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
