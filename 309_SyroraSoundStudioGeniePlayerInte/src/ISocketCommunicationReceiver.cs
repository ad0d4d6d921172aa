/*
 * Incoming side of the Genie link: starts receiving, raises each received message, and reports
 * disconnection.
 */
using System;

namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    public interface ISocketCommunicationReceiver
    {
        event EventHandler<EventArgs<string>> DataReceived;

        event EventHandler Disconnected;

        void NotifyDisconnectedAndStopReceiving();

        void StartReceivingTcpData();
    }
}
