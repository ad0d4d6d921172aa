/*
 * Code-behind for a PhoenixViewBase view whose constructor only loads its XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Organizer
{
    /// <summary>
    /// Interaction logic for OrganizerOldView.xaml
    /// </summary>
    public partial class OrganizerOldView : PhoenixViewBase
    {
        public OrganizerOldView()
        {
            // Skipping this call leaves the XAML-declared controls uncreated.
            InitializeComponent();
        }
    }
}
