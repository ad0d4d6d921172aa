/*
 * Lists smoothing kinds; Undefined is the zero default, separate from None.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal enum SmoothingType
    {
        Undefined,
        None,
        MovingAverage,
        RemSpecific
    }
}
