/*
 * Code-behind for a dialog view derived from PhoenixSideableDialog, which builds its XAML-defined
 * content when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.CalculatePrescribedSettings
{
    /// <summary>
    /// Interaction logic for CalculatePrescribedSettingsView.xaml
    /// </summary>
    public partial class CalculatePrescribedSettingsView : PhoenixSideableDialog
    {
        public CalculatePrescribedSettingsView()
        {
            // Loads the compiled XAML and creates its elements; without this call the dialog shows
            // none of its markup.
            this.InitializeComponent();
        }
    }
}
