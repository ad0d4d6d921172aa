using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    [Component]
    public class SocketCommunicationReceiver : ISocketCommunicationReceiver
    {
        private static readonly Logger<SocketCommunicationClient> Logger =
            new NLogLogger<SocketCommunicationClient>();
        private const int Port = 8332;

        private TcpClient client;
        /// <summary>
        /// The worker loop reads this flag; StopReceivingTcpData clears it, possibly from another
        /// thread, to end the loop.
        /// </summary>
        private bool isConnectionActive;

        private TcpListener tcpServer;

        public event EventHandler<EventArgs<string>> DataReceived;


        public event EventHandler Disconnected;

        /// <summary>
        /// Closing the listener and client ends a worker that is blocked in Accept or Receive;
        /// Disconnected is raised on the calling thread.
        /// </summary>
        public void NotifyDisconnectedAndStopReceiving()
        {
            StopReceivingTcpData();
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        public void StartReceivingTcpData()
        {
            var thr = new Thread(() =>
            {
                // One-byte buffer: messages are built byte by byte, each decoded as ASCII, so
                // bytes above 127 become '?'.
                var data = new byte[1];
                var pendingMessage = string.Empty;
                try
                {
                    isConnectionActive = TryCreateServer();

                    if (client != null)
                    {
                        // A Receive that waits 50 seconds without data throws, which ends the loop
                        // and raises Disconnected.
                        client.Client.ReceiveTimeout = 50000;
                    }

                    while (isConnectionActive)
                    {
                        var recv = client?.Client.Receive(data);
                        // Zero bytes means Genie closed its side; null means no client was
                        // accepted.
                        if (recv == null || recv == 0)
                        {
                            break;
                        }

                        var character = Encoding.ASCII.GetString(data);
                        // '@' bytes are skipped and never added to a message.
                        if (character == "@")
                        {
                        }
                        else if (character == "*")
                        {
                            // The bytes "VolumeChanged#42*" produce one DataReceived with
                            // "VolumeChanged#42", and "**" raises one with empty text.
                            Logger.Debug(nameof(StartReceivingTcpData), $"Message received from Genie: {pendingMessage}");
                            DataReceived?.Invoke(this, new EventArgs<string>(pendingMessage));
                            pendingMessage = string.Empty;
                        }
                        else
                        {
                            pendingMessage += character;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                finally
                {
                    // Always runs, so every end of the loop, including a failed start or accept,
                    // raises Disconnected.
                    NotifyDisconnectedAndStopReceiving();
                }
            });

            thr.Start();
        }

        private void StopReceivingTcpData()
        {
            isConnectionActive = false;

            try
            {
                tcpServer?.Stop();
                client?.Close();
            }
            catch (SocketException ex)
            {
                Logger.LogException(ex, "Exception while stopping tcp client connection to Genie.");
            }
        }

        /// <summary>
        /// Binds a new listener and blocks until one client connects; if accepting fails, it raises
        /// Disconnected itself and returns false.
        /// </summary>
        private bool TryCreateServer()
        {
            var address = IPAddress.Parse("127.0.0.1");
            var ipEnd = new IPEndPoint(address, Port);

            tcpServer = new TcpListener(ipEnd);
            // Start throws if the port is already in use; the worker's catch logs it and its
            // finally raises Disconnected.
            tcpServer.Start();

            try
            {
                client = tcpServer.AcceptTcpClient();

                Logger.Debug(nameof(TryCreateServer), "Connection to Genie client established.");
                return true;
            }
            catch (SocketException ex)
            {
                Logger.LogException(ex, "Connection to Genie client not established.");
                Disconnected?.Invoke(this, new EventArgs());
            }

            return false;
        }
    }
}
