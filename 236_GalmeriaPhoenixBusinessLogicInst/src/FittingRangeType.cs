/*
 * Lists the fitting range kinds; Normal shares AC's value 0, while NH is 10.
 */
namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    public enum FittingRangeType
    {
        AC,
        BC,
        SSDAC,
        // Names callers use
        Normal = AC,
        NH = 10,
    }
}
