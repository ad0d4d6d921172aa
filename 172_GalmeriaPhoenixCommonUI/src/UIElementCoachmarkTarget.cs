/*
 * Adapts a WPF UIElement as a coachmark target, reading its visibility and tooltip placement from
 * the element on each access.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI;

public class UIElementCoachmarkTarget(UIElement uiElement) : ICoachmarkTargetControl
{
	public bool IsVisible => uiElement.IsVisible;

	public Direction ToolTipPlacement => ToolTipExtensions.GetToolTipPlacement(uiElement);

	public object PlacementTarget => uiElement;

}
