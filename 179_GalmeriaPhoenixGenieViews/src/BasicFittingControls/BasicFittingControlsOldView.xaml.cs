/*
 * Code-behind for a tab panel view whose content comes entirely from its XAML markup.
 */
namespace Galmeria.Phoenix.GenieViews.BasicFittingControls
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for BasicFittingControlsOldView.xaml
    /// </summary>
    public partial class BasicFittingControlsOldView : TabPanelViewBase
    {
        public BasicFittingControlsOldView()
        {
            // Builds the controls declared in the XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
