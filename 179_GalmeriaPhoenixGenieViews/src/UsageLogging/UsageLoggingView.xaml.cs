/*
 * Code-behind for a PhoenixTool view with no logic beyond loading its XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.UsageLogging
{
    /// <summary>
    /// Interaction logic for UsageLoggingView.xaml
    /// </summary>
    public partial class UsageLoggingView : PhoenixTool
    {
        public UsageLoggingView()
        {
            // Builds the element tree declared in markup.
            InitializeComponent();
        }
    }
}
