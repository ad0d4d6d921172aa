/*
 * Contract for Bluetooth state callbacks keyed by Guid: each handler receives a bool and returns
 * Task<Unit>, and UnSubscribe takes that Guid.
 */
using System;
using System.Threading.Tasks;
using System.Reactive;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

public interface IBluetoothOffSubscriber
{
    void InitializeSubscriptions();

    void Subscribe(Guid id, Func<bool, Task<Unit>> onBluetoothStateChanged);

    void UnSubscribe(Guid id);

    void DisposeSubscriptions();
}
