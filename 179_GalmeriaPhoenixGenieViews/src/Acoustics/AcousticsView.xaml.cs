using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Acoustics
{
    /// <summary>
    /// Interaction logic for AcousticsView.xaml
    /// </summary>
    public partial class AcousticsView : PhoenixTool
    {
        public AcousticsView()
        {
            // Loads the markup; AcousticOptions stays null until this call returns.
            InitializeComponent();
        }
    }
}
