using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    /// <summary>
    /// The cloud connection of a remote-assistance transport as a small state machine: it starts
    /// uninitialized, the first real send initializes the channels, and a channel that expired moves
    /// it to faulted. Sends and closes go to the current state.
    /// </summary>
    internal sealed class CloudConnection : ICloudConnection, ICloudConnectionStateMachine
    {
        private readonly SemaphoreSlim stateLock = new(1, 1);

        public CloudConnection(IRemoteAssistanceTransport transport)
        {
            ArgumentNullException.ThrowIfNull(transport, nameof(transport));
            CurrentState = new UninitializedConnectionState(this, transport);
        }

        public IConnectionState CurrentState { get; private set; }

        /// <summary>
        /// Moves to the new state and initializes it, unless another caller has already left the
        /// original state; then the current state is kept.
        /// </summary>
        public async Task SetStateAsync(Func<IConnectionState> stateFunc, IConnectionState originalState)
        {
            await stateLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (!ReferenceEquals(CurrentState, originalState))
                {
                    return;
                }

                var newState = stateFunc();
                await newState.InitializeAsync().ConfigureAwait(false);
                CurrentState = newState;
            }
            finally
            {
                stateLock.Release();
            }
        }

        public Task<CloudResponse> SendAsync(HalFunctionPackage package, string channelId)
        {
            return CurrentState.SendAsync(package, channelId);
        }

        public Task CloseConnectionAsync(int clearChannelsTimeout)
        {
            return CurrentState.CloseConnectionAsync(clearChannelsTimeout);
        }
    }
}
