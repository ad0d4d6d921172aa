using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.GenieCustomControls.Behaviours;

namespace Galmeria.Phoenix.GenieViews.VerifitManual
{
    /// <summary>
    /// Interaction logic for VerifitManualOldView
    /// </summary>
    public partial class VerifitManualOldView : TabPanelViewBase
    {
        /// <summary>
        /// Creates a new instance of the VerifitManualOldView class
        /// </summary>
        public VerifitManualOldView()
        {
            // Loads the tab layout from the matching XAML. Any later constructor code that reads
            // named controls must come after this call, or those fields are still null.
            InitializeComponent();
        }
    }


    /// <summary>
    /// interaction logic for VerifitManualView
    /// </summary>
    public partial class VerifitManualView : TabPanelViewBase
    {
        /// <summary>
        /// creates a new instance of the VerifitManualView class
        /// </summary>
        public VerifitManualView()
        {
            // As in the older view, the XAML has to be loaded before named controls are used.
            InitializeComponent();
        }
    }

}
