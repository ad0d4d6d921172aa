/*
 * Settings for a measured line: the voltage it connects to, and which pull-up or pull-down
 * resistance applies, where None is 0.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro;

public enum Voltage
{
    Ground,
    OutputVoltage,
    BatteryVoltage,
    VoltageSupply,
    HighImpedance
}

public enum Impedance
{
    None,
    PullUpDown500Ohm,
    PullUpDown1KOhm,
    PullUpDown3KOhm,
    PullUpDown10KOhm,
    PullUpDown20KOhm,
    PullUpDown50KOhm
}
