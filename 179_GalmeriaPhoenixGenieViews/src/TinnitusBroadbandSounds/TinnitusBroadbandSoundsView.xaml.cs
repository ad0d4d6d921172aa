/*
 * Code-behind for a TabPanelViewBase view; its content comes from XAML markup.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    public partial class TinnitusBroadbandSoundsView : TabPanelViewBase
    {
        public TinnitusBroadbandSoundsView()
        {
            // Builds the controls declared in the XAML before the view is used.
            InitializeComponent();
        }
    }
}
