/*
 * Code-behind whose only work is loading this status view's XAML layout onto the Phoenix view
 * base.
 */
namespace Galmeria.Phoenix.GenieViews.ConnectStatusIndicator
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for ConnectStatusIndicatorOldView.xaml.
    /// </summary>
    public partial class ConnectStatusIndicatorOldView : PhoenixViewBase
    {
        public ConnectStatusIndicatorOldView()
        {
            // Skipping this call leaves the view empty.
            InitializeComponent();
        }
    }
}
