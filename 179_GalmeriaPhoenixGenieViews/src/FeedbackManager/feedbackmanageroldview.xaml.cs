/*
 * Code-behind for a XAML-defined PhoenixTool view; its constructor only loads the markup layout
 * through InitializeComponent.
 */
using Galmeria.Phoenix.CommonUI;



namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    public partial class FeedbackManagerOldView : PhoenixTool
    {
        public FeedbackManagerOldView()
        {
            InitializeComponent();
        }
    }
}
