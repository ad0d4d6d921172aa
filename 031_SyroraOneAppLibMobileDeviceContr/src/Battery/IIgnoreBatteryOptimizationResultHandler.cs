/*
 * Receives the integer result code of a battery optimization exemption request.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;

public interface IIgnoreBatteryOptimizationResultHandler
{
    void SetResult(int resultCode);
}
