using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    /// <summary>
    /// The initial state of the connection that awaits the first message being send before connecting with cloud.
    /// </summary>
    internal class UninitializedConnectionState : IConnectionState
    {
        private readonly ICloudConnectionStateMachine cloudConnection;
        private readonly IRemoteAssistanceTransport transport;

        // Can be called in case of a user not starting a session
        private readonly IReadOnlyCollection<string> ignoredCommands = new List<string>
        {
            "CloseAsync",
            "DisconnectAsync"
        };

        public UninitializedConnectionState(ICloudConnectionStateMachine cloudConnection, IRemoteAssistanceTransport transport)
        {
            this.cloudConnection = cloudConnection;
            this.transport = transport;
        }

        public Task InitializeAsync() => Task.CompletedTask;

        public async Task<CloudResponse> SendAsync(HalFunctionPackage package, string channelId)
        {
            if (ignoredCommands.Contains(package.Name))
            {
                return new CloudResponse(package, CloudResponseStatus.NotSent);
            }

            await cloudConnection.SetStateAsync(() => new InitializedConnectionState(cloudConnection, transport), this).ConfigureAwait(false);
            return await cloudConnection.CurrentState.SendAsync(package, channelId).ConfigureAwait(false);
        }

        public Task CloseConnectionAsync(int clearChannelsTimeout) => Task.CompletedTask;
    }
}
