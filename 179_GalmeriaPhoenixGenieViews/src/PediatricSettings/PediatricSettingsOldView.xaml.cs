/*
 * Code-behind with no logic of its own; all of its content is defined in the paired XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    public partial class PediatricSettingsOldView : PhoenixDialogBase
    {
        public PediatricSettingsOldView()
        {
            InitializeComponent();
        }
    }
}
