using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VisualIndicators
{
    /// <summary>
    /// Interaction logic for VisualIndicatorsOldView.xaml
    /// </summary>
    public partial class VisualIndicatorsOldView : TabPanelViewBase
    {
        /// <summary>
        /// Created visual indicators view
        /// </summary>
        public VisualIndicatorsOldView()
        {
            // Loads the layout from VisualIndicatorsOldView.xaml; named elements stay null until
            // this call has run, so it must come first.
            InitializeComponent();
        }
    }
}
