/*
 * Contract for logging background lifetime with its battery and settings context, and for timing
 * app actions.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice.Models;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice;

public interface IMobileDeviceEventLogger
{
    void LogBackgroundLifeTimeEvent(
        double backgroundLifeTimeSec,
        int batteryLevel,
        bool? isLowPowerModeEnabled,
        string bucket,
        bool isBackgroundRefreshEnabled,
        bool isKilled
    );

    /// <summary>
    /// Steps is a params array, so callers can pass zero or more PerformanceStep values inline.
    /// </summary>
    void SendApplicationPerformanceEvent(
        string actionType, double elapsedMilliseconds, params PerformanceStep[] steps);
}
