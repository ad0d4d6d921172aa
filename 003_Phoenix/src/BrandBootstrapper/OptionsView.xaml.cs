using System.Windows.Controls;

namespace Phoenix.BrandBootstrapper
{
    /// <summary>
    /// Interaction logic for OptionsView.xaml
    /// </summary>
    public partial class OptionsView : UserControl
    {
        public OptionsView()
        {
            // InitializeComponent builds the layout declared in OptionsView.xaml.
            InitializeComponent();
        }
    }
}
