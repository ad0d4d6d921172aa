/*
 * Code-behind for the detect-and-connect button view; its constructor just loads the XAML layout.
 */
namespace Galmeria.Phoenix.GenieViews.DetectButton
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for DetectConnectButtonView.xaml.
    /// </summary>
    public partial class DetectConnectButtonView : PhoenixViewBase
    {
        public DetectConnectButtonView()
        {
            // Creates the declared elements.
            InitializeComponent();
        }
    }
}
