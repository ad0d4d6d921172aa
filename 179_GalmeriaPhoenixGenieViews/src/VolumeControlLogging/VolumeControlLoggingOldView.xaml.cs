/*
 * Code-behind for a TabPanelViewBase view that adds nothing beyond the content its XAML declares.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VolumeControlLogging
{
    /// <summary>
    /// Interaction logic for VolumeControlLoggingOldView.xaml
    /// </summary>
    public partial class VolumeControlLoggingOldView : TabPanelViewBase
    {
        public VolumeControlLoggingOldView()
        {
            // Creates the markup's elements so they exist before anything uses the view.
            InitializeComponent();
        }
    }
}
