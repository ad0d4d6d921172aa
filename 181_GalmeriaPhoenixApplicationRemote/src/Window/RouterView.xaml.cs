using System.Windows;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Window
{
    /// <summary>
    /// Interaction logic for RouterView.xaml
    /// </summary>
    public partial class RouterView: RemoteAssistanceDialog
    {
        /// <summary>
        /// RemoteAssistance Region name.
        /// </summary>
        public const string RemoteAssistanceRegionName = "RemoteAssistanceRegion";

        /// <summary>
        /// Create a new instance of the RouterView object.
        /// </summary>
        public RouterView()
        {
            // InitializeComponent loads the XAML markup, so the named region and child controls
            // exist only after it runs; code using them belongs after this call.
            InitializeComponent();
        }
    }
}
