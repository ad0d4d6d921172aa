using System.Windows;
using System.Windows.Controls;
// using Galmeria.Phoenix.CoreContracts.Constants;
// using Galmeria.Phoenix.CoreContracts.Devices;
// using Galmeria.Phoenix.CoreContracts;
// using Galmeria.Phoenix.CoreContracts.Resources;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.SharedResources.PhoenixValidationRules;
// using static Galmeria.Phoenix.CommonUI.SharedResources.UiApplicationContext;
// using Galmeria.Phoenix.Core;
using System.Windows.Threading;

namespace Galmeria.Phoenix.GenieViews.SaveAndExit
{
    /// <summary>
    /// Interaction logic for SaveAndExitView.xaml
    /// </summary>
    public partial class SaveAndExitView : PhoenixTool
    {
        /// <summary>
        /// Keeps the old view's right-column-0, left-column-1 order. Uses toggle buttons for the
        /// password instead of checkboxes, and adds instrument summary, password expiry text and
        /// pediatric overview rows.
        /// </summary>
        public SaveAndExitView()
        {
            // Must run before any named control is touched, or those fields are still null.
            InitializeComponent();
        }
    }
}
