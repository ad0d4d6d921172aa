/*
 * Immutable low, mid and high band levels, used as the entry or exit values of equaliser events.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

public sealed class BandsLevels
{
    public BandsLevels(int low, int mid, int high)
    {
        this.Low = low;
        this.High = high;
        this.Mid = mid;
    }

    public int Low { get; }

    public int High { get; }

    public int Mid { get; }
}
