/*
 * Reports the supported BLE reconnection strategy and starts or stops reconnection for a set of
 * ports.
 */
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

internal interface IBleReconnectionStrategy
{
    BleReconnectionStrategy GetSupportedBleReconnectionStrategy();

    void StartBleReconnection(string[] ports, BleReconnectionStrategy bleReconnectionStrategy);

    void StopBleReconnection(string[] ports);
}
