/*
 * Connection to Genie as seen by its owner: resending the handshake, restarting receiving,
 * closing, and a connection-lost event.
 */
using System;

namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    public interface IGenesisSoundStudioWrapper
    {
        event EventHandler<EventArgs> ConnectionWithGenieLost;

        void SendSoundStudioConnectedMessageToGenie();

        void StartReceivingDataFromGenie();

        void CloseAllConnections();
    }
}
