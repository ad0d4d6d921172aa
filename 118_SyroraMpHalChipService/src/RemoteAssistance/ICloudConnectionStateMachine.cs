/*
 * Exposes the current connection state and asynchronously switches to a new one, built by a
 * function and given alongside the state it replaces.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    internal interface ICloudConnectionStateMachine
    {
        IConnectionState CurrentState { get; }
        Task SetStateAsync(Func<IConnectionState> stateFunc, IConnectionState originalState);
    }
}
