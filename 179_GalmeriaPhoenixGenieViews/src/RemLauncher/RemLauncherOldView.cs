/*
 * RemLauncherModule registers this view when the NewRemUiGneDrop1 toggle is off; its constructor
 * only builds the XAML layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.RemLauncher
{
    /// <summary>
    /// Interaction logic for RemLauncherOldView.xaml
    /// </summary>
    public partial class RemLauncherOldView : PhoenixViewBase
    {
        public RemLauncherOldView()
        {
            InitializeComponent();
        }
    }
}
