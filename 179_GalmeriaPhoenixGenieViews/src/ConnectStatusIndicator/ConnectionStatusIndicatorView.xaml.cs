/*
 * Code-behind for the connection-status view; constructing it only builds the layout declared in
 * its XAML.
 */
namespace Galmeria.Phoenix.GenieViews.ConnectStatusIndicator
{
    using System.Windows;
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for ConnectionStatusIndicatorView.xaml.
    /// </summary>
    public partial class ConnectStatusIndicatorView : PhoenixViewBase
    {
        public ConnectStatusIndicatorView()
        {
            // Creates the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
