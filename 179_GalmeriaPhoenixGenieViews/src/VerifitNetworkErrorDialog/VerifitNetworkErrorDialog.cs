using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitNetworkErrorDialog
{
    /// <summary>
    /// Interaction logic for the Verifit network error dialog
    /// </summary>
    public partial class VerifitNetworkErrorDialogOldView : PhoenixDialogBase
    {
        /// <summary>
        /// Initialize the component
        /// </summary>
        public VerifitNetworkErrorDialogOldView()
        {
            // Builds the controls declared in this view's XAML. It must run first in the
            // constructor, because named elements stay null until it returns.
            InitializeComponent();
        }
    }


    /// <summary>
    /// interaction logic for the Verifit network error dialog
    /// </summary>
    public partial class VerifitNetworkErrorDialogView : PhoenixDialogBase
    {
        /// <summary>
        /// initialize the component
        /// </summary>
        public VerifitNetworkErrorDialogView()
        {
            // Same rule as the older look: load the XAML before touching any named element.
            InitializeComponent();
        }
    }
}
