/*
 * Code-behind for a tab panel view; all of its content comes from the layout declared in its XAML
 * markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitAutomatic
{
    /// <summary>
    /// Interaction logic for VerifitAutomaticOldView.xaml
    /// </summary>
    public partial class VerifitAutomaticOldView : TabPanelViewBase
    {

        public VerifitAutomaticOldView()
        {
            // Elements named in the XAML are unset until this call, so any code using them must
            // come after it.
            InitializeComponent();
        }
    }
}
