/*
 * Code-behind for a tab panel view whose content is defined entirely in its XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitStep2
{
    /// <summary>
    /// Interaction logic for VerifitStep2OldView.xaml
    /// </summary>
    public partial class VerifitStep2OldView : TabPanelViewBase
    {
        public VerifitStep2OldView()
        {
            // Loads the XAML markup, which creates the view's controls.
            InitializeComponent();
        }
    }
}
