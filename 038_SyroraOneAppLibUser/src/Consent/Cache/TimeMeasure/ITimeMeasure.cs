/*
 * Abstracts a stopwatch-like timer and its factory so that elapsed time can be restarted or
 * preset.
 */
namespace Syrora.OneApp.Lib.User.Consent.Cache.TimeMeasure;

internal interface ITimeMeasure
{
    TimeSpan Elapsed { get; }

    void Restart();

    /// <summary>
    /// Continues counting from the given elapsed value instead of zero.
    /// </summary>
    void RestartAt(TimeSpan elapsed);
}

internal interface ITimeMeasureFactory
{
    ITimeMeasure StartNew();

    ITimeMeasure StartNewAt(TimeSpan elapsed);
}
