/*
 * Adapts a ToolTip to IControlHost by passing placement, offsets and open state to the wrapped
 * tooltip. Unlike the popup wrapper, it keeps its own Opened event and re-raises the tooltip's
 * Opened event through a handler added in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.CommonUI
{
    internal class ToolTipHost : IControlHost
    {
        public event EventHandler? Opened;
        private readonly ToolTip host;

        public ToolTipHost(ToolTip host)
        {
            this.host = host;
            // The tooltip's own sender and arguments are passed on, so handlers added to this
            // wrapper see the ToolTip as sender.
            this.host.Opened += (s, e) => Opened?.Invoke(s, e);
        }

        /// <summary>
        /// Exposes the tooltip so attached properties such as EnableCustomPositioning can be read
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
