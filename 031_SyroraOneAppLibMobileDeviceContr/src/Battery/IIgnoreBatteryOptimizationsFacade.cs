/*
 * Single asynchronous call that requests a battery optimization exemption and returns a boolean
 * result.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;

public interface IIgnoreBatteryOptimizationsFacade
{
    Task<bool> RequestIgnoreOptimizations();
}
