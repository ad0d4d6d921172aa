/*
 * Code-behind for a tab panel view whose constructor loads its markup layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep1
{
    // \Fitting\TransferSettings\TransferSettingsStep1\TransferSettingsStep1OldView.xaml
    public partial class TransferSettingsStep1OldView : TabPanelViewBase
    {
        public TransferSettingsStep1OldView()
        {
            // Named elements from the markup exist only after this call.
            InitializeComponent();
        }
    }
}
