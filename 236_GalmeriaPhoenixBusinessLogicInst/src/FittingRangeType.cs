namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// The default in FittingRangeData is AC.
    /// </summary>
    public enum FittingRangeType
    {
        AC,
        BC,
        SSDAC,
        // Names callers use (h8c)
        Normal = AC,
        NH = 10,
    }
}
