using System.Globalization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Container class holding output information about the function and protocols.
/// </summary>
public class UdaResult
{
    /// <summary>
    /// Gets or sets the name of the output parameter.
    /// </summary>
    public string Name { get; set; } = null!;

    /// <summary>
    /// Gets or sets the name of the target slot.
    /// </summary>
    public string TargetSlot { get; set; } = null!;

    /// <inheritdoc/>
    public override string ToString()
    {
        // Culture-invariant formatting keeps the text identical on every machine.
        return string.Format(
            CultureInfo.InvariantCulture,
            "Argument result, Outlet: {0}, TargetSlot: {1}",
            Name,
            TargetSlot);
    }
}
