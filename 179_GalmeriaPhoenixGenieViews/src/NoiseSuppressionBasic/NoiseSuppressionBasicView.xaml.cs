using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionBasic
{
    /// <summary>
    /// Interaction logic for NoiseSuppressionBasicView.xaml
    /// </summary>
    public partial class NoiseSuppressionBasicView : PhoenixTool
    {
        public NoiseSuppressionBasicView()
        {
            // Builds the tool from its XAML, which declares no child elements of its own.
            InitializeComponent();
        }
    }
}
