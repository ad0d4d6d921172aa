using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VisualIndicators
{
    /// <summary>
    /// Interaction logic for VisualIndicatorsView.xaml
    /// </summary>
    public partial class VisualIndicatorsView : TabPanelViewBase
    {
        /// <summary>
        /// Created visual indicators view
        /// </summary>
        public VisualIndicatorsView()
        {
            // Loads the layout from VisualIndicatorsView.xaml; any code touching named elements
            // belongs after this call.
            InitializeComponent();
        }
    }
}
