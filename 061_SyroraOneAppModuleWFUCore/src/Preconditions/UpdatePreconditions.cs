/*
 * Immutable result of a precondition check, holding three separate low-battery flags.
 */
namespace Syrora.OneApp.Module.WFU.Core.Preconditions;

public class UpdatePreconditions
{
    public UpdatePreconditions(bool rechargeableBatteryLow,
        bool disposableBatteryLow,
        bool phoneBatteryLow)
    {
        RechargeableBatteryLow = rechargeableBatteryLow;
        DisposableBatteryLow = disposableBatteryLow;
        PhoneBatteryLow = phoneBatteryLow;
    }

    public bool RechargeableBatteryLow { get; }
    public bool DisposableBatteryLow { get; }
    public bool PhoneBatteryLow { get; }
    /// <summary>
    /// False only when all three flags are false, so a low phone battery alone makes it true.
    /// </summary>
    public bool AnyFailed =>
        RechargeableBatteryLow ||
        DisposableBatteryLow ||
        PhoneBatteryLow;
}
