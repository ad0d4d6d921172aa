using System.Windows.Markup;

using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.GenieViews.RemStart
{
    /// <summary>
    /// Code behind for RemStartView
    /// </summary>
    public partial class RemStartView : PhoenixViewBase
    {
        /// <summary>
        //  RemStartView constructor
        /// </summary>
        public RemStartView()
        {
            // InitializeComponent loads this view's markup; members set before this call are not
            // yet part of the loaded tree.
            InitializeComponent();
        }
    }
}
