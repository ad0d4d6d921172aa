/*
 * Code-behind for a tool view; its constructor does nothing beyond loading the XAML-defined
 * layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpdater
{
    public partial class FirmwareUpdaterView : PhoenixTool
    {
        public FirmwareUpdaterView()
        {
            this.InitializeComponent();
        }
    }
}
