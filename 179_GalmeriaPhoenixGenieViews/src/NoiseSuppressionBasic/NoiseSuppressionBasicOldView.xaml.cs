using System.Windows;
using System.Windows.Controls;

using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.Core;
// using Galmeria.Phoenix.Core.Utility;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionBasic
{
    /// <summary>
    /// Interaction logic for NoiseSuppressionBasicOldView.xaml
    /// </summary>
    public partial class NoiseSuppressionBasicOldView : PhoenixTool
    {
        public NoiseSuppressionBasicOldView()
        {
            // Loads the XAML, which declares no content, so this tool shows only what PhoenixTool
            // itself provides.
            InitializeComponent();
        }
    }
}
