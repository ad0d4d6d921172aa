using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.About
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : PhoenixDialogBase
    {
        /// <summary>
        /// Dialog whose content and layout come entirely from its XAML; no code-behind logic here.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
