/*
 * Two cases, Active and Any, for how an overlay condition matches.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public enum OverlayConditionType
{
    Active,
    Any,
}
