namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;

    /// <summary>
    /// Overridden ContentControl needed for supporting accessibility.
    /// </summary>
    /// <remarks>
    /// Creates a AutomationPeer specific for this object ensuring that later 
    /// getting the IsOffscreenProperty will return correct value.
    /// </remarks>
    public class PhoenixContentControl : ContentControl
    {
        /// <inheritdoc cref="FrameworkElement.OnCreateAutomationPeer"/>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // A plain FrameworkElementAutomationPeer replaces the default ContentControl peer so
            // automation clients read this element's own offscreen state.
            return new FrameworkElementAutomationPeer(this);
        }
    }
}
