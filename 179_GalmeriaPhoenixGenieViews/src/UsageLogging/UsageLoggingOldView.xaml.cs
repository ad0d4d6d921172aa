/*
 * Code-behind for a TabPanelViewBase view whose layout is defined entirely in its markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.UsageLogging
{
    /// <summary>
    /// Interaction logic for UsageLoggingOldView.xaml
    /// </summary>
    public partial class UsageLoggingOldView : TabPanelViewBase
    {
        public UsageLoggingOldView()
        {
            // Loads the XAML-defined content into this view.
            InitializeComponent();
        }
    }
}
