/*
 * Immutable set of three equaliser band levels, taken as low, mid, high.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints;

public class BandsLevels(int low, int mid, int high)
{
    public int Low { get; } = low;
    public int High { get; } = high;
    public int Mid { get; } = mid;
}
