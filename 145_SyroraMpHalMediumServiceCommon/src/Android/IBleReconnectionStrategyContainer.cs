/*
 * Associates a reconnection strategy with a group of ports; looked up per port, removed per group.
 */
namespace Syrora.MpHal.MediumService.Common.Android;

public interface IBleReconnectionStrategyContainer
{
    void AddReconnectStrategy(string[] ports, BleReconnectionStrategy reconnectionStrategy);
    BleReconnectionStrategy GetBleReconnectionStrategy(string port);
    void RemoveReconnectStrategy(string[] ports);
}
