/*
 * Code-behind for a PhoenixTool view whose visual content is declared in its XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VolumeControlLogging
{
    /// <summary>
    /// Interaction logic for VolumeControlLoggingView.xaml
    /// </summary>
    public partial class VolumeControlLoggingView : PhoenixTool
    {
        public VolumeControlLoggingView()
        {
            // Creates the elements the markup defines for this view.
            InitializeComponent();
        }
    }
}
