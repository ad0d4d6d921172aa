/*
 * Code-behind for a tab panel view whose constructor does nothing beyond loading the layout
 * declared in its XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitAutomatic
{
    /// <summary>
    /// Interaction logic for VerifitAutomaticView.xaml
    /// </summary>
    public partial class VerifitAutomaticView : TabPanelViewBase
    {
        public VerifitAutomaticView()
        {
            InitializeComponent();
        }

    }
}
