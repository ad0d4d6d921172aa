using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Organizer
{
    /// <summary>
    /// Interaction logic for OrganizerView.xaml
    /// </summary>
    public partial class OrganizerView : PhoenixViewBase
    {
        public OrganizerView()
        {
            // Loads the layout from OrganizerView.xaml; its named elements stay null until this
            // call.
            InitializeComponent();
        }
    }
}
