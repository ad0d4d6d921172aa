/*
 * PhoenixTool view with no logic of its own; the constructor only builds its XAML-defined layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.RemAutoFit
{
    /// <summary>
    /// Interaction logic for AutoFitLaunchView.xaml
    /// </summary>
    public partial class AutoFitLaunchView : PhoenixTool
    {
        public AutoFitLaunchView()
        {
            InitializeComponent();
        }
    }
}
