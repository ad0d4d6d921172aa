using System.Windows.Controls;

namespace Phoenix.BrandBootstrapper
{
    /// <summary>
    /// Interaction logic for InstallingView.xaml
    /// </summary>
    public partial class InstallingView : UserControl
    {
        public InstallingView()
        {
            // InitializeComponent builds the layout declared in InstallingView.xaml.
            InitializeComponent();
        }
    }
}
