/*
 * Code-behind for a XAML-defined WPF dialog that only inherits its dialog behaviour from
 * PhoenixDialogBase.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement
{
    /// <summary>
    /// Interaction logic for NotAvailableAPTPOldView.xaml
    /// </summary>

    public partial class NotAvailableAPTPOldView : Galmeria.Phoenix.CommonUI.PhoenixDialogBase
    {
        public NotAvailableAPTPOldView()
        {
            // Loads the XAML content; elements declared there cannot be used before this runs.
            InitializeComponent();
        }
    }
}
