/*
 * Code-behind for another tab panel view whose content lives wholly in its XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitStep3
{
    /// <summary>
    /// Interaction logic for VerifitStep3OldView.xaml
    /// </summary>
    public partial class VerifitStep3OldView : TabPanelViewBase
    {
        public VerifitStep3OldView()
        {
            // Without this call, the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
