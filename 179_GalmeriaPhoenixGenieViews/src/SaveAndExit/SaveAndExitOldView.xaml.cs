using System.Windows;
using System.Windows.Controls;
// using Galmeria.Phoenix.CoreContracts;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CoreContracts.Constants;

namespace Galmeria.Phoenix.GenieViews.SaveAndExit
{
    /// <summary>
    /// Interaction logic for SaveAndExitOldView.xaml
    /// </summary>
    public partial class SaveAndExitOldView : PhoenixTool
    {
        /// <summary>
        /// Lays out the right ear in column 0 and the left in column 1, each with a password
        /// checkbox, a hint and a keep-password checkbox.
        /// </summary>
        public SaveAndExitOldView()
        {
            // Named controls stay null until this call has loaded the XAML.
            InitializeComponent();
        }
    }
}
