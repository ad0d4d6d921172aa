/*
 * Holds the battery notification toggle settings passed to LogBatteryNotificationEvent, as one
 * string each for low battery and the ten, twenty, thirty and fifty percent entries. The
 * constructor stores the strings as given, without parsing or checks.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

public sealed class ToggleState
{
    public ToggleState(
        string lowBattery,
        string tenPercent,
        string twentyPercent,
        string thirtyPercent,
        string fiftyPercent)
    {
        this.LowBattery = lowBattery;
        this.TenPercent = tenPercent;
        this.TwentyPercent = twentyPercent;
        this.ThirtyPercent = thirtyPercent;
        this.FiftyPercent = fiftyPercent;
    }

    public string LowBattery { get; }

    public string TenPercent { get; }

    public string TwentyPercent { get; }

    public string ThirtyPercent { get; }

    public string FiftyPercent { get; }
}
