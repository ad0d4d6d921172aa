/*
 * Tells tab panels when they gain or lose selection. After the base handling, a single removed
 * item and a single added item are paired, and each is told about the other.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    public class WizardControl : TabControl
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            TabPanelViewBase oldPanel = e.RemovedItems.Count == 1 ? e.RemovedItems[0] as TabPanelViewBase : null;
            TabPanelViewBase newPanel = e.AddedItems.Count == 1 ? e.AddedItems[0] as TabPanelViewBase : null;

            oldPanel?.OnTabPanelUnselected(newPanel);
            newPanel?.OnTabPanelSelected(oldPanel);
        }
    }
}
