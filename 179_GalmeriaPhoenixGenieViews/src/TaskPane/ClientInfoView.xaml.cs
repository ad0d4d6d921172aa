using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TaskPane
{
    /// <summary>
    /// Interaction logic for ClientInfoView.xaml
    /// </summary>
    public partial class ClientInfoView : PhoenixViewBase
    {
        public ClientInfoView()
        {
            // Loads the XAML markup; members it declares stay unset until this call.
            InitializeComponent();
        }
    }
}
