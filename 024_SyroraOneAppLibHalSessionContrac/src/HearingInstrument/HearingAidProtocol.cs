namespace Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument
{
    /// <summary>
    /// Explicit values keep each protocol's number fixed, so adding or reordering members must not
    /// renumber them.
    /// </summary>
    public enum HearingAidProtocol
    {
        GATT = 0,
        UTL = 1,
        UTL2 = 2,
        CrosCommon = 3,
    }
}
