/*
 * Code-behind for a PhoenixDialogBase dialog whose content is declared in XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AdjustPediatricSettings
{
    /// <summary>
    /// Interaction logic for AdjustPediatricSettingsView.xaml
    /// </summary>
    public partial class AdjustPediatricSettingsView : PhoenixDialogBase
    {
        public AdjustPediatricSettingsView()
        {
            // Loads the markup-defined element tree at construction.
            InitializeComponent();
        }
    }
}
