using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// A popup opened by another control (its evoker) that UI automation sees through
    /// <see cref="EvokerPopupAutomationPeer"/>.
    /// </summary>
    public class EvokerPopup : Popup
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new EvokerPopupAutomationPeer(this);
        }
    }
}
