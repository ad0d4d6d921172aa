/*
 * Element a coachmark points at: its visibility, its tooltip direction and its placement target.
 */
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI;

public interface ICoachmarkTargetControl
{
	bool IsVisible { get; }

	Direction ToolTipPlacement { get; }

	public object PlacementTarget { get; }
}
