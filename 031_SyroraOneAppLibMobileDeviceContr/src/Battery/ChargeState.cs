/*
 * Immutable battery snapshot that pairs a charging flag with a charge level, which arrives as a
 * fraction and is stored as a Percentage.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;

public struct ChargeState(bool isCharging, double chargeLevel)
{
    public bool IsCharging { get; } = isCharging;
    public Percentage ChargeLevel { get; } = ConvertToPercentage(chargeLevel);

    /// <summary>
    /// The fraction is scaled by 100 and rounded, so 0.876 becomes 88. If Percentage.Create returns
    /// null for that number, construction throws.
    /// </summary>
    private static Percentage ConvertToPercentage(double chargeLevel) => Percentage.Create(Convert.ToInt32(chargeLevel * 100))
                                                                         ?? throw new InvalidOperationException("Battery level outside of percentage range");
}
