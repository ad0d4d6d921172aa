/*
 * Code-behind for a TabPanelViewBase view whose constructor only loads its XAML-defined layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    public partial class TinnitusBroadbandSoundsOldView : TabPanelViewBase
    {
        public TinnitusBroadbandSoundsOldView()
        {
            InitializeComponent();
        }
    }
}
