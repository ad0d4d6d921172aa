/*
 * Sampling periods that a counter value can refer to, with fixed numeric values.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public enum SamplingType
{
    Daily = 0,
    Monthly = 1,
    LastFitting = 2,
    Total = 3,
    SessionLevel = 4,
    DailyLevel = 5,
    Hourly = 6,
    Weekly = 7,
    Session = 8,
    Inbetween = 9
}
