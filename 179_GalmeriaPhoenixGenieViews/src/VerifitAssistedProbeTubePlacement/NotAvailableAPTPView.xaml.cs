/*
 * Code-behind for a XAML-defined WPF dialog that adds nothing to PhoenixDialogBase.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement
{
    /// <summary>
    /// Interaction logic for NotAvailableAPTPView.xaml
    /// </summary>

    public partial class NotAvailableAPTPView : Galmeria.Phoenix.CommonUI.PhoenixDialogBase
    {
        public NotAvailableAPTPView()
        {
            // Loads the XAML markup, so code that uses named elements must follow this call.
            InitializeComponent();
        }
    }
}
