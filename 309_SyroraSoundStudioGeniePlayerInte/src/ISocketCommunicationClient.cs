/*
 * Outgoing side of the Genie link: one method per notification (states, volume, caption, connect,
 * close), plus closing with or without draining queued messages first.
 */
using System;

namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    public interface ISocketCommunicationClient : IDisposable
    {
        void CloseConnection(bool waitUntilAllMessagesAreSent);

        void SendPausedMessage();

        void SendPlayingMessage();

        void SendStoppedMessage();

        void SendSoundStudioConnectedMessage();

        void SendSoundStudioClosedMessage();

        void SendVolumeChangedMessage(int volume);

        void SendCaptionChangedMessage(string newCaption);
    }
}
