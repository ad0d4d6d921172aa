/*
 * Internal abstraction over a host placed like a WPF popup: placement mode, offsets, open state,
 * an Opened event, and the wrapped WPF object.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.CommonUI
{
    internal interface IControlHost
    {
        PlacementMode Placement { get; set; }
        double HorizontalOffset { get; set; }
        double VerticalOffset { get; set; }
        bool IsOpen { get; set; }
        event System.EventHandler Opened;

        /// <summary>
        /// Gives access to the wrapped object itself.
        /// </summary>
        DependencyObject UnderlyingHost { get; }
    }
}
