namespace Syrora.MpHal.MediumService.Common.HiPro;

/// <summary>
/// Electrical setup of one HI-PRO output pin: its type and the pull-up/down of its low level,
/// high level and data input.
/// </summary>
public class OutputPinSpecification
{
    public string PinType { get; set; }

    public PinLevelSpecification LowLevel { get; } = new PinLevelSpecification();

    public PinLevelSpecification HighLevel { get; } = new PinLevelSpecification();

    public PinLevelSpecification DataInput { get; } = new PinLevelSpecification();
}

/// <summary>
/// Pull-up/down impedance and the voltage it pulls to, for one level of an output pin.
/// </summary>
public class PinLevelSpecification
{
    public Impedance PullUpDownImpedance { get; set; }

    public Voltage PullUpDownVoltage { get; set; }
}
