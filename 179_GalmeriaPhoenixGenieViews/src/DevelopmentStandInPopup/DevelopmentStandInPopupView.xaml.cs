/*
 * Code-behind for a PhoenixDialogBase dialog that adds no logic; its content comes from the paired
 * XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DevelopmentStandInPopup
{
    /// <summary>
    /// Interaction logic for DevelopmentStandInPopupView.xaml
    /// </summary>
    public partial class DevelopmentStandInPopupView : PhoenixDialogBase
    {
        public DevelopmentStandInPopupView()
        {
            // Loads the paired XAML markup; without it the dialog stays empty.
            InitializeComponent();
        }
    }
}
