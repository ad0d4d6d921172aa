/*
 * Code-behind for a XAML-defined PhoenixTool view; construction only loads its markup through
 * InitializeComponent.
 */
using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    public partial class FeedbackManagerView : PhoenixTool
    {
        public FeedbackManagerView()
        {
            InitializeComponent();
        }
    }
}
