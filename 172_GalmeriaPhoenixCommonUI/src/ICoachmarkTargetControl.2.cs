/*
 * The element a coachmark points at: its visibility, tooltip direction and placement target.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface ICoachmarkTargetControl
    {
        bool IsVisible { get; }

        Direction ToolTipPlacement { get; }

        object PlacementTarget { get; }
    }
}
