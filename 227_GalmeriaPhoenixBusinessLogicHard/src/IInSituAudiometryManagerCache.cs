using System;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Cache for storing last measured background noise levels
/// </summary>
public interface IInSituAudiometryManagerCache
{
    void Clear();
    CachedNoiseLevelEntry GetLastMeasuredBackgroundNoiseLevel(string key, DateTime currentTime);
    void SetLastMeasuredBackgroundNoiseLevel(string key, double value, DateTime currentTime);
    /// <summary>
    /// The busy flag per key can be set and checked separately from the stored level.
    /// </summary>
    bool IsBackgroundNoiseLevelBusy(string key);
    void SetBackgroundNoiseLevelBusy(string key, bool value);
}
