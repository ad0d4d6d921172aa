using System.Windows;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A popup shown beside its placement target (a coachmark: <see cref="PopoverCoachmark"/> opens it with the
    /// coachmark request as its data context). <see cref="ToolTipPlacement"/> names the side of the target it opens on,
    /// as a <see cref="DynamicToolTip"/>'s placement does (the four base directions; another keeps the placement below).
    /// </summary>
    public class Popover : Popup
    {
        public static readonly DependencyProperty ToolTipPlacementProperty =
            DependencyProperty.Register(nameof(ToolTipPlacement), typeof(Direction), typeof(Popover),
                new FrameworkPropertyMetadata(Direction.Down, OnToolTipPlacementChanged));

        public Popover()
        {
            Placement = PlacementMode.Bottom;
        }

        public Direction ToolTipPlacement
        {
            get => (Direction)GetValue(ToolTipPlacementProperty);
            set => SetValue(ToolTipPlacementProperty, value);
        }

        private static void OnToolTipPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var popover = (Popover)d;
            switch ((Direction)e.NewValue)
            {
                case Direction.Left:
                    popover.Placement = PlacementMode.Left;
                    break;
                case Direction.Up:
                    popover.Placement = PlacementMode.Top;
                    break;
                case Direction.Right:
                    popover.Placement = PlacementMode.Right;
                    break;
                default:
                    popover.Placement = PlacementMode.Bottom;
                    break;
            }
        }
    }
}
