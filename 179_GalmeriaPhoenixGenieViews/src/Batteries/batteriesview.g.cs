#pragma warning disable 1591

namespace Galmeria.Phoenix.GenieViews.Batteries {
    
    
    /// <summary>
    /// BatteriesView
    /// </summary>
    public partial class BatteriesView : Galmeria.Phoenix.CommonUI.PhoenixTool, System.Windows.Markup.IComponentConnector
        
#pragma warning restore 1591
    {
        public BatteriesView() {
            InitializeComponent();
        }
    }
}
