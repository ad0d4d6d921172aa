/*
 * Describes one stored background run: a life-time count, battery level, low-power and
 * background-refresh flags, and an optional standby bucket.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using System;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Background
{
    public sealed record BackgroundLifeTimeStoreable(Guid Id, int LifeTime, int BatteryLevel, bool IsLowPowerModeEnabled, bool IsBackgroundRefreshEnabled, string? Bucket) : IStoreable
    {

    }
}
