using System.Windows;
using System.Windows.Automation;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Support.Translate;
// using Galmeria.Phoenix.CommonUI.Viewmodels;

namespace Galmeria.Phoenix.GenieViews.VerifitConfigurator
{
    /// <summary>
    /// Interaction logic for VerifitConfiguratorView.xaml
    /// </summary>
    public partial class VerifitConfiguratorView : PhoenixViewBase
    {
        /// <summary>
        /// InitializeComponent loads the markup for this view; bindings in that markup resolve
        /// against whatever DataContext is set later, so nothing is bound here.
        /// </summary>
        public VerifitConfiguratorView()
        {
            InitializeComponent();
        }
    }
}
