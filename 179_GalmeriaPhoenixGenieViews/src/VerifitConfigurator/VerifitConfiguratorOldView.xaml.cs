using System.Windows;
using System.Windows.Automation;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Support.Translate;
// using Galmeria.Phoenix.CommonUI.Viewmodels;

namespace Galmeria.Phoenix.GenieViews.VerifitConfigurator
{
    /// <summary>
    /// Interaction logic for VerifitConfiguratorOldView.xaml
    /// </summary>
    public partial class VerifitConfiguratorOldView : PhoenixViewBase
    {
        /// <summary>
        /// The base type is PhoenixViewBase rather than UserControl; the base class in the XAML
        /// root element must name the same type, or the generated partial class will not compile.
        /// </summary>
        public VerifitConfiguratorOldView()
        {
            InitializeComponent();
        }
    }
}
