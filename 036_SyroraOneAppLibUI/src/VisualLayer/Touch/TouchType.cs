/*
 * Stages of a touch: press, release, cancellation or long press.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Touch;

public enum TouchType
{
    Pressed,
    Released,
    Cancelled,
    LongPressed
}
