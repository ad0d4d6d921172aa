/*
 * Code-behind for a tab panel view with no logic beyond loading its XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitStep3
{
    /// <summary>
    /// Interaction logic for VerifitStep3View.xaml
    /// </summary>
    public partial class VerifitStep3View : TabPanelViewBase
    {
        public VerifitStep3View()
        {
            // Creates the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
