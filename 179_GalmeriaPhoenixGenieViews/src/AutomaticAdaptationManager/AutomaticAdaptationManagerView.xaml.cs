/*
 * Code-behind for the AutomaticAdaptationManagerView XAML tool; its constructor only loads the
 * markup by calling InitializeComponent.
 */
namespace Galmeria.Phoenix.GenieViews.AutomaticAdaptationManager
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for AutomaticAdaptationManagerView.xaml
    /// </summary>
    public partial class AutomaticAdaptationManagerView : PhoenixTool
    {
        public AutomaticAdaptationManagerView()
        {
            this.InitializeComponent();
        }
    }
}
