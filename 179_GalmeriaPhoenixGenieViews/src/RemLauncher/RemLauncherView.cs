/*
 * RemLauncherModule registers this view when NewRemUiGneDrop1 is enabled; its constructor only
 * loads the XAML layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.RemLauncher
{
    /// <summary>
    /// Interaction logic for RemLauncherView.xaml
    /// </summary>
    public partial class RemLauncherView : PhoenixViewBase
    {
        public RemLauncherView()
        {
            InitializeComponent();
        }
    }
}
