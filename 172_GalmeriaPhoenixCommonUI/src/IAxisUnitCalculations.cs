/*
 * Internal contract that reports a count of axis units as a double.
 */
namespace Galmeria.Phoenix.CommonUI
{
    internal interface IAxisUnitCalculations
    {
        double GetUnitsCount();
    }
}
