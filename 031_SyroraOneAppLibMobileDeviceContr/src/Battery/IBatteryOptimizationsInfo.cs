/*
 * Reports whether battery optimizations are ignored and asynchronously requests that they be
 * ignored.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;

public interface IBatteryOptimizationsInfo
{
    bool IgnoresBatteryOptimizations { get; }

    Task<bool> RequestIgnoreOptimizations();
}
