using System.Windows.Controls;

namespace Phoenix.BrandBootstrapper
{
    /// <summary>
    /// Interaction logic for ModifyRemoveView.xaml
    /// </summary>
    public partial class ModifyRemoveRepairView : UserControl
    {
        public ModifyRemoveRepairView()
        {
            // InitializeComponent builds the layout declared in the markup for this view.
            InitializeComponent();
        }
    }
}
