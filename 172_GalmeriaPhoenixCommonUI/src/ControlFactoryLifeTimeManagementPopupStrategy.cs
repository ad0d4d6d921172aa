/*
 * Delays view activation until a popup found as the factory's logical parent opens. Apply
 * subscribes to the popup's Opened, Closed and Unloaded events, and each opening activates the
 * view. The first close or unload removes all three handlers, so later openings no longer activate
 * it. Without such a parent, Apply subscribes nothing and this strategy never activates the view.
 */
using System;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public class ControlFactoryLifeTimeManagementPopupStrategy : IControlFactoryLifeTimeManagementStrategy
    {
        private readonly ControlFactory controlFactory;
        private PopupNotTopmost popup;

        public ControlFactoryLifeTimeManagementPopupStrategy(ControlFactory controlFactory)
        {
            this.controlFactory = controlFactory;
        }

        public void Apply()
        {
            popup = LogicalTreeUtilities.FindLogicalParent<PopupNotTopmost>(controlFactory);
            if (popup != null)
            {
                popup.Opened += Popup_Opened;
                popup.Closed += Popup_Closed;
                popup.Unloaded += Popup_Closed;
            }
        }

        private void Popup_Opened(object? sender, EventArgs e)
        {
            controlFactory.ActivateView();
        }

        private void Popup_Closed(object? sender, EventArgs e)
        {
            popup.Opened -= Popup_Opened;
            popup.Closed -= Popup_Closed;
            popup.Unloaded -= Popup_Closed;
        }
    }
}
