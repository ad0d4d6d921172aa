/*
 * Names twelve instrument protocols, each with a fixed numeric value from 0 to 11.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument
{
    public enum HearingAidProtocol
    {
        /// <summary>
        /// Explicit values keep each member's number fixed even if members are reordered.
        /// </summary>
        GATT = 0,
        UTL = 1,
        UTL2 = 2,
        CrosCommon = 3,
        Exclusive = 4,
        Gaia = 5,
        MfDServiceManager = 6,
        Pm = 7,
        PrimaryCommunicationOverlay = 8,
        Remote = 9,
        Serial = 10,
        OtbRoundRobin = 11
    }
}
