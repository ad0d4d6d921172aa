/*
 * Code-behind for a WPF view deriving from TabPanelViewBase; it adds no logic of its own beyond
 * loading its XAML markup.
 */
#region using directives

using System.Windows.Controls;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestratorInterface;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

#endregion

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep2
{
    /// <summary>
    /// Interaction logic for TransferSettingsStep2OldView.xaml
    /// </summary>
    public partial class TransferSettingsStep2OldView : TabPanelViewBase
    {
        public TransferSettingsStep2OldView()
        {
            // Builds the element tree from the partner XAML file; without this call the view shows
            // nothing.
            InitializeComponent();
        }
    }
}
