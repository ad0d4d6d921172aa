/*
 * UI Automation peer for EvokerPopup that adds nothing to FrameworkElementAutomationPeer's
 * behaviour.
 */
using System.Windows.Automation.Peers;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class EvokerPopupAutomationPeer : FrameworkElementAutomationPeer
    {
        public EvokerPopupAutomationPeer(EvokerPopup owner) : base(owner)
        {
        }
    }
}
