using System.Windows;

using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvanced
{
    /// <summary>
    /// Interaction logic for NoiseSuppressionAdvancedView.xaml
    /// </summary>
    public partial class NoiseSuppressionAdvancedView : PhoenixTool
    {
        public NoiseSuppressionAdvancedView()
        {
            // The named selectors and combo box are assigned as fields here, so they are null
            // before this call returns.
            InitializeComponent();
        }
    }
}
