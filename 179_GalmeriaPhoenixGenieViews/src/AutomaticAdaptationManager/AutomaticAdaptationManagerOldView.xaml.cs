/*
 * Code-behind for the AutomaticAdaptationManagerOldView XAML tool; its constructor only loads the
 * markup by calling InitializeComponent.
 */
namespace Galmeria.Phoenix.GenieViews.AutomaticAdaptationManager
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for AutomaticAdaptationManagerOldView.xaml
    /// </summary>
    public partial class AutomaticAdaptationManagerOldView : PhoenixTool
    {
        public AutomaticAdaptationManagerOldView()
        {
            this.InitializeComponent();
        }
    }
}
