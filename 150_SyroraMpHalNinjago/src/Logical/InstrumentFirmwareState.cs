/*
 * Firmware states 0–7 that the parser derives from the firmware state byte; NotReady is the zero
 * default.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal enum InstrumentFirmwareState
    {
        NotReady = 0,
        NvramError = 1,
        RamBoot = 2,
        RamNormalBoot = 3,
        ProgrammingMode = 4,
        NormalBoot = 5,
        DebugBoot = 6,
        BatteryTooLowToBoot = 7
    }
}
