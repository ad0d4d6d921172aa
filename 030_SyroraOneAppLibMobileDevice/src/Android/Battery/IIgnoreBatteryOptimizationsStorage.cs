/*
 * Stores the denied flag for the exemption request; GetRequestDenied returns null when nothing is
 * stored.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Battery;

internal interface IIgnoreBatteryOptimizationsStorage
{
    Task SetRequestDenied(bool value);
    Task<bool?> GetRequestDenied();
}
