/*
 * Code-behind for a PhoenixViewBase view whose constructor only loads its XAML content.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TinnitusMute
{
    public partial class TinnitusMuteView : PhoenixViewBase
    {
        public TinnitusMuteView()
        {
            InitializeComponent();
        }
    }
}
