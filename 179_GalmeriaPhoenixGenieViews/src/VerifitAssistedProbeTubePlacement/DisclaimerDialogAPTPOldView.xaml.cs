/*
 * Code-behind for a WPF dialog whose layout is defined in its XAML; it adds no behaviour beyond
 * its base class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement
{
    /// <summary>
    /// Interaction logic for DisclaimerDialogAPTPOldView.xaml
    /// </summary>

    public partial class DisclaimerDialogAPTPOldView : Galmeria.Phoenix.CommonUI.PhoenixDialogBase
    {
        public DisclaimerDialogAPTPOldView()
        {
            // Loads the paired XAML markup, so named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
