/*
 * Code-behind for a tool view whose layout lives in XAML; the constructor only loads that markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpdater
{
    public partial class FirmwareUpdaterOldView : PhoenixTool
    {
        public FirmwareUpdaterOldView()
        {
            this.InitializeComponent();
        }
    }
}
