/*
 * Code-behind extending PhoenixDialogBase that only loads its XAML-defined content when
 * constructed.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    public partial class PediatricSettingsView : PhoenixDialogBase
    {
        public PediatricSettingsView()
        {
            InitializeComponent();
        }

    }
}
