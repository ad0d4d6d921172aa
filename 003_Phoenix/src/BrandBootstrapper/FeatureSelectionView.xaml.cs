using System.Windows.Controls;

namespace Phoenix.BrandBootstrapper
{
    /// <summary>
    /// Interaction logic for FeatureSelectionView.xaml
    /// </summary>
    public partial class FeatureSelectionView : UserControl
    {
        public FeatureSelectionView()
        {
            // InitializeComponent builds the layout declared in FeatureSelectionView.xaml.
            InitializeComponent();
        }
    }
}
