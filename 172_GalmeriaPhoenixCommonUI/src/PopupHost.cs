/*
 * Adapts a Popup to IControlHost by passing the Opened subscriptions, placement, offsets and open
 * state straight to the wrapped popup. This lets DynamicToolTip position a popup and a tooltip
 * through the same members.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.CommonUI
{
    internal class PopupHost : IControlHost
    {
        /// <summary>
        /// Handlers are attached to the popup itself, so removing one through this wrapper detaches
        /// it from the popup.
        /// </summary>
        public event EventHandler? Opened
        {
            add => host.Opened += value;
            remove => host.Opened -= value;
        }

        private readonly Popup host;
        public PopupHost(Popup host)
        {
            this.host = host;
        }

        /// <summary>
        /// Exposes the popup so attached properties such as EnableCustomPositioning can be read
        /// from it.
        /// </summary>
        public DependencyObject UnderlyingHost => host;

        public PlacementMode Placement
        {
            get => host.Placement;
            set => host.Placement = value;
        }

        public double HorizontalOffset
        {
            get => host.HorizontalOffset;
            set => host.HorizontalOffset = value;
        }

        public double VerticalOffset
        {
            get => host.VerticalOffset;
            set => host.VerticalOffset = value;
        }

        public bool IsOpen
        {
            get => host.IsOpen;
            set => host.IsOpen = value;
        }
    }
}
