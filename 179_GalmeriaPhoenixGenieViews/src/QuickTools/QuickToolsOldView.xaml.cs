/*
 * Code-behind for a dialog whose constructor only loads the layout defined in its XAML markup.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.QuickTools
{
    public partial class QuickToolsOldView : PhoenixDialogBase
    {
        public QuickToolsOldView()
        {
            // Builds the markup's controls; without this call the dialog shows none of them.
            InitializeComponent();
        }
    }
}
