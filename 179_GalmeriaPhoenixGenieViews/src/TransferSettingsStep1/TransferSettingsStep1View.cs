/*
 * Code-behind for another tab panel view, also built solely from its own markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep1
{
    // \Fitting\TransferSettings\TransferSettingsStep1\TransferSettingsStep1View.xaml
    public partial class TransferSettingsStep1View : TabPanelViewBase
    {
        public TransferSettingsStep1View()
        {
            // Must run before any access to elements declared in the markup.
            InitializeComponent();
        }
    }
}
