using System;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Syrora.SoundStudio.Observables;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    [Component]
    public sealed class SocketCommunicationClient : ISocketCommunicationClient
    {
        private static readonly Logger<SocketCommunicationClient> Logger =
            new NLogLogger<SocketCommunicationClient>();

        /// <summary>
        /// Milliseconds a socket send may block before it fails; the message is then logged and
        /// dropped.
        /// </summary>
        private const int TcpClientSendTimeout = 500;
        /// <summary>
        /// Pause in milliseconds after each sent message before the next job starts.
        /// </summary>
        private const int MinDelayBetweenMessages = 50;

        /// <summary>
        /// Quiet time in milliseconds before a throttled volume is sent: pushes of 10, 20 and 30
        /// within 100 ms send only "VolumeChanged#30".
        /// </summary>
        private const int VolumeChangedMessageThrottleDueTime = 100;
        /// <summary>
        /// Genie's listening port; the receiver uses 8332 for the opposite direction.
        /// </summary>
        private const int ConnectionPort = 8331;
        private const string LocalHost = "127.0.0.1";

        private const string PlayerStateChangedCommand = "PlayerStateChanged";
        private const string VolumeChangedCommand = "VolumeChanged";
        private const string CaptionChangedCommand = "CaptionChanged";
        private const string SoundStudioConnectedCommand = "SoundStudioConnected";
        private const string SoundStudioDisconnectedCommand = "SoundStudioDisconnected";

        private readonly ObservableManager<int> volumeChangedObservableManager;
        private readonly object locker = new object();

        /// <summary>
        /// Gate for all other messages: SendSoundStudioConnectedMessage resets it on the caller's
        /// thread, and only the worker sets it, after that message's Send succeeds.
        /// </summary>
        private bool soundStudioConnectedMessageSuccessfullySent;
        private TcpClient tcpClient;
        /// <summary>
        /// Tail of the send chain; it starts completed and is replaced under locker on every
        /// enqueue.
        /// </summary>
        private Task currentWork = Task.CompletedTask;

        public SocketCommunicationClient()
        {
            // The throttled stream emits the last volume after 100 ms without a new push, and each
            // emitted value is formatted invariantly and queued like any other message.
            volumeChangedObservableManager = new ObservableManager<int>(
                observer => SendMessageUsingSocket(FormattableString.Invariant($"{VolumeChangedCommand}#{observer}")),
                observable => observable.Throttle(TimeSpan.FromMilliseconds(VolumeChangedMessageThrottleDueTime)));
        }

        public void CloseConnection(bool waitUntilAllMessagesAreSent)
        {
            // With no open connection this returns at once, without waiting for queued messages.
            if (tcpClient == null)
            {
                return;
            }

            if (waitUntilAllMessagesAreSent)
            {
                // Holding the lock while waiting stops new messages from being appended, so the
                // wait covers everything queued so far; callers that send meanwhile block until it
                // ends.
                lock (locker)
                {
                    currentWork.Wait();
                }
            }

            tcpClient.Close();
            tcpClient = null;
        }

        public void SendPausedMessage()
        {
            SendMessageUsingSocket($"{PlayerStateChangedCommand}#{SoundEngineState.Paused}");
        }

        public void SendPlayingMessage()
        {
            SendMessageUsingSocket($"{PlayerStateChangedCommand}#{SoundEngineState.Playing}");
        }

        public void SendStoppedMessage()
        {
            SendMessageUsingSocket($"{PlayerStateChangedCommand}#{SoundEngineState.Stopped}");
        }

        public void SendSoundStudioConnectedMessage()
        {
            // The reset happens immediately, so messages queued earlier but not yet sent are also
            // dropped until the handshake goes out.
            soundStudioConnectedMessageSuccessfullySent = false;
            SendMessageUsingSocket(SoundStudioConnectedCommand);
        }

        public void SendSoundStudioClosedMessage()
        {
            SendMessageUsingSocket(SoundStudioDisconnectedCommand);
        }

        public void SendVolumeChangedMessage(int volume)
        {
            // Goes through the throttle instead of straight onto the queue.
            volumeChangedObservableManager.PushMessage(volume);
        }

        public void SendCaptionChangedMessage(string newCaption)
        {
            SendMessageUsingSocket($"{CaptionChangedCommand}#{newCaption}");
        }

        /// <summary>
        /// Closes without waiting for queued messages, then disposes the volume throttle.
        /// </summary>
        public void Dispose()
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }

            volumeChangedObservableManager.Dispose();
        }

        private void SendMessageUsingSocket(string message)
        {
            Logger.Debug(nameof(SendMessageUsingSocket), $"Sending '{message}' message to Genie...");
            //already added messages are being send,
            //new messages added directly to queue in order to not block executing thread (e.g. UI thread)
            lock (locker)
            {
                // ContinueWith with default options runs after the previous job however it ended,
                // so one failed send does not stop later ones; the second continuation adds the 50
                // ms spacing.
                currentWork = currentWork
                    .ContinueWith(_ => message = SendMessageUsingSocketWork(message))
                    .ContinueWith(_ => Thread.Sleep(MinDelayBetweenMessages));
            }
        }

        private bool TryCreateAndConnectSocketClient()
        {
            Logger.Debug(nameof(TryCreateAndConnectSocketClient));

            // A new client is created on each attempt, and the field keeps it only if Connect
            // succeeds.
            tcpClient = new TcpClient { SendTimeout = TcpClientSendTimeout };

            try
            {
                tcpClient.Connect(LocalHost, ConnectionPort);
                Logger.Debug(nameof(TryCreateAndConnectSocketClient), "Connection to Genie established.");
            }
            catch (Exception e)
            {
                tcpClient = null;
                Logger.LogException(e, "Exception when trying to connect to Genie.");
                return false;
            }

            return true;
        }

        private string SendMessageUsingSocketWork(string message)
        {
            Logger.Debug(nameof(SendMessageUsingSocketWork), $"Sending '{message}' message to Genie...");

            // Messages blocked here are dropped, not retried: "CaptionChanged#x" queued before the
            // handshake never reaches Genie.
            if (!soundStudioConnectedMessageSuccessfullySent && !SoundStudioConnectedCommand.Equals(message))
            {
                Logger.Debug(nameof(SendMessageUsingSocketWork), "Sending message cancelled.");
                return message;
            }

            //in Genie '*' is used to properly split TCP data stream into messages
            message += '*';

            if (tcpClient == null)
            {
                // A failed connect drops this message only; the next message tries to connect
                // again.
                if (!TryCreateAndConnectSocketClient() || tcpClient == null)
                {
                    //if failed to recreate connection to Genie then just quit
                    return message;
                }
            }

            var send = Encoding.UTF8.GetBytes(message);

            try
            {
                // A failed send is only logged; tcpClient stays set, so later messages reuse the
                // same connection.
                tcpClient.Client.Send(send, send.Length, SocketFlags.None);

                //we want to check if this is first message send since app is lauched
                //without it Genie would not be able to process commands
                if (message.StartsWith(SoundStudioConnectedCommand))
                {
                    soundStudioConnectedMessageSuccessfullySent = true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Exception when trying to send message to Genie.");
            }

            return message;
        }
    }
}
