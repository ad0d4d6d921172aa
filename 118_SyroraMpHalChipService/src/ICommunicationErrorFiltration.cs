/*
 * Fires GATT connection error events and applies per-port error filters, each returned as an
 * IDisposable.
 */
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

internal interface ICommunicationErrorFiltration
{
    void FireEvent(EventHandler<GattConnectionErrorEventArgs> onGattConnectionError,
        GattErrorEventArgs eventArgs);
    IDisposable ApplyFilter(string port, CommunicationErrorFilters filter);
}
