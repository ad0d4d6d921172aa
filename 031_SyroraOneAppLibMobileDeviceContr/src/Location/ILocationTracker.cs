/*
 * Observable stream of MAUI Location values, plus a one-off asynchronous lookup that may return
 * null.
 */
using MauiLocation = Microsoft.Maui.Devices.Sensors.Location;

namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Location;

public interface ILocationTracker : IObservable<MauiLocation>
{
    Task<MauiLocation?> GetCurrentLocation();
}
