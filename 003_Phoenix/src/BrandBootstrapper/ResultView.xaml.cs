using System.Windows.Controls;

namespace Phoenix.BrandBootstrapper
{
    /// <summary>
    /// Interaction logic for ResultView.xaml
    /// </summary>
    public partial class ResultView : UserControl
    {
        public ResultView()
        {
            // InitializeComponent builds the layout declared in ResultView.xaml.
            InitializeComponent();
        }
    }
}
