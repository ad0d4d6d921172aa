/*
 * Code-behind for a WPF dialog built entirely from its XAML, with no logic beyond its base class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement
{
    /// <summary>
    /// Interaction logic for DisclaimerDialogAPTPView.xaml
    /// </summary>

    public partial class DisclaimerDialogAPTPView : Galmeria.Phoenix.CommonUI.PhoenixDialogBase
    {
        public DisclaimerDialogAPTPView()
        {
            // Builds the visual tree from XAML; any constructor code added later must come after
            // this call.
            InitializeComponent();
        }
    }
}
