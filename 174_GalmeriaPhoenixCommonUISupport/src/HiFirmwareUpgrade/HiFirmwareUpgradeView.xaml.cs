/*
 * WPF tab panel view code-behind; construction builds its XAML-declared content.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade
{
    public partial class HiFirmwareUpgradeView : TabPanelViewBase
    {
        public HiFirmwareUpgradeView()
        {
            // Loads the compiled XAML markup; without this call the view shows no content.
            InitializeComponent();
        }
    }
}
