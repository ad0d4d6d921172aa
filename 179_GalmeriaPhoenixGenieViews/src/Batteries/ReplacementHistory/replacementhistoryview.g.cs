#pragma warning disable 1591

namespace Galmeria.Phoenix.GenieViews.Batteries.ReplacementHistory {
    
    
    /// <summary>
    /// ReplacementHistoryView
    /// </summary>
    public partial class ReplacementHistoryView : Galmeria.Phoenix.CommonUI.PhoenixViewBase, System.Windows.Markup.IComponentConnector
        
#pragma warning restore 1591
    {
        public ReplacementHistoryView() {
            InitializeComponent();
        }
    }
}
