/*
 * Adds extra children to a UserControl's UI Automation tree, on top of the ones the base peer
 * finds. The constructor keeps the caller's provider list by reference, so items added to it later
 * are seen on the next children query. GetChildrenCore asks each provider for its content and
 * passes each item through TryCreatePeer. Only items that yield a peer are appended.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    internal class AdditionalContentAwareUserControlAutomationPeer : UserControlAutomationPeer
    {
        private readonly List<IAdditionalAutomationContentItemsProvider> contentItems;
        public AdditionalContentAwareUserControlAutomationPeer(UserControl owner,
            List<IAdditionalAutomationContentItemsProvider> contentItems)
            : base(owner)
        {
            this.contentItems = contentItems;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            var children = base.GetChildrenCore();

            // With no providers the base result is returned as is, even when it is null.
            if (contentItems.Count == 0)
            {
                return children;
            }
            else
            {
                // The base class can return null when the owner has no visual children, so a list
                // is created here to hold the extra peers.
                children ??= new List<AutomationPeer>();
                foreach (var item in contentItems)
                {
                    foreach (var placeableContent in item.GetAdditionalContent())
                    {
                        if (TryCreatePeer(placeableContent, out var automationPeer))
                        {
                            children.Add(automationPeer);
                        }
                    }
                }
            }

            return children;
        }

        private bool TryCreatePeer(object placeableContent, out AutomationPeer automationPeer)
        {
            if (placeableContent is UIElement element)
            {
                var basePeer = UIElementAutomationPeer.CreatePeerForElement(element);
                if (basePeer != null)
                {
                    automationPeer = basePeer;
                    return true;
                }

                // An element that builds no peer of its own still gets a generic
                // FrameworkElementAutomationPeer if it is a ContentControl. Any other element, and
                // anything that is not a UIElement, is skipped.
                if (element is ContentControl contentControl)
                {
                    automationPeer = new FrameworkElementAutomationPeer(contentControl);
                    return true;
                }
            }

            automationPeer = null;
            return false;
        }
    }
}
