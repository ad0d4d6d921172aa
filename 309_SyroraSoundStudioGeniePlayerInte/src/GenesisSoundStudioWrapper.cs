/*
 * Bridges Sound Studio and the Genie player over two local TCP links: it hears Genie's commands
 * through the receiver and sends notifications through the sender. Construction attaches the
 * receiver events, starts receiving and queues the SoundStudioConnected handshake. Each received
 * text is split at '#' into a command and a value, which goes to the volume or player-state
 * executor. A disconnect outside CloseAllConnections closes the sender without waiting and raises
 * ConnectionWithGenieLost. CloseAllConnections sets a flag so that its own disconnect is ignored.
 */
using System;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    [Component]
    public sealed class GenesisSoundStudioWrapper : IGenesisSoundStudioWrapper, IDisposable
    {
        public delegate IGenesisSoundStudioWrapper Factory(ISoundStudioCommandExecutorAccess commandExecutor);

        private static readonly Logger<GenesisSoundStudioWrapper> Logger = new NLogLogger<GenesisSoundStudioWrapper>();

        private readonly ISoundStudioCommandExecutorAccess commandExecutor;
        private readonly ISocketCommunicationReceiver communicationReceiver;
        private readonly ISocketCommunicationClient communicationSender;

        /// <summary>
        /// True only while CloseAllConnections runs, so the Disconnected event raised synchronously
        /// by NotifyDisconnectedAndStopReceiving on this thread is ignored rather than reported as
        /// a lost connection.
        /// </summary>
        private bool isClosingConnections;

        public GenesisSoundStudioWrapper(
            ISocketCommunicationClient communicationSender,
            ISocketCommunicationReceiver communicationReceiver, ISoundStudioCommandExecutorAccess commandExecutor)
        {
            this.communicationSender = communicationSender;
            this.communicationReceiver = communicationReceiver;
            this.commandExecutor = commandExecutor;

            // Handlers are attached before StartReceivingTcpData starts the worker thread, so no
            // message or disconnect the worker raises is missed.
            this.communicationReceiver.DataReceived += OnCommunicationReceiverDataReceived;
            this.communicationReceiver.Disconnected += OnCommunicationReceiverDisconnected;
            this.communicationReceiver.StartReceivingTcpData();

            // Queues the handshake; the sender drops every other message until this one has gone
            // out.
            this.communicationSender.SendSoundStudioConnectedMessage();
        }

        /// <summary>
        /// Should be fired when connection with Genie is lost.
        /// </summary>
        public event EventHandler<EventArgs> ConnectionWithGenieLost;

        public void SendSoundStudioConnectedMessageToGenie()
        {
            Logger.Debug(nameof(SendSoundStudioConnectedMessageToGenie));
            communicationSender.SendSoundStudioConnectedMessage();
        }

        /// <summary>
        /// Each call starts another receiver thread with its own listener on the same port; the
        /// constructor has already started one.
        /// </summary>
        public void StartReceivingDataFromGenie()
        {
            communicationReceiver.StartReceivingTcpData();
        }

        public void CloseAllConnections()
        {
            Logger.Debug(nameof(CloseAllConnections));
            isClosingConnections = true;

            try
            {
                // This only queues the closed message; CloseConnection(true) then waits for the
                // queue, so the message goes out before the socket closes.
                communicationSender.SendSoundStudioClosedMessage();

                communicationSender.CloseConnection(true);
                // Stops the listener and client and raises Disconnected on this thread, which the
                // flag makes the handler ignore.
                communicationReceiver.NotifyDisconnectedAndStopReceiving();
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Exception when closing connections to Genie.");
            }
            finally
            {
                // The flag is reset even when closing throws, so later disconnects are reported
                // again.
                isClosingConnections = false;
            }
        }

        /// <summary>
        /// Detaches the handlers so later receiver events no longer reach this object, and disposes
        /// the sender; the receiver itself is not stopped here.
        /// </summary>
        public void Dispose()
        {
            try
            {
                communicationReceiver.DataReceived -= OnCommunicationReceiverDataReceived;
                communicationReceiver.Disconnected -= OnCommunicationReceiverDisconnected;

                communicationSender.Dispose();
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Error when cleaning communication receiver and sender");
            }
        }

        private void ChangePlayerState(string stateName)
        {
            // Parsing is case-sensitive; an unknown name is ignored rather than applied, so the
            // receive loop keeps running.
            if (!Enum.TryParse(stateName, out SoundEngineState state))
            {
                return;
            }

            // Enum.TryParse also accepts numeric text, so "1" yields Playing, and an undefined
            // number such as "9" still parses and is passed on.
            commandExecutor.PlayerStateChangedExecutor.ExecutePlayerStateChanged(state);
        }

        private void OnCommunicationReceiverDataReceived(object sender, EventArgs<string> e)
        {
            TryParseMessageAndExecuteAssosiatedCommand(e.Value);
        }

        private void OnCommunicationReceiverDisconnected(object sender, EventArgs eventArgs)
        {
            if (isClosingConnections)
            {
                //if we close connections then parent object will take care of it
                return;
            }

            // Closes without waiting for queued messages; the sender's client becomes null, so its
            // next send that passes the gate connects again.
            communicationSender.CloseConnection(false);
            ConnectionWithGenieLost?.Invoke(this, EventArgs.Empty);
        }

        private void TryParseMessageAndExecuteAssosiatedCommand(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            if (message.StartsWith("\r\n"))
            {
                //In sequential messages first is empty '\r\n'
                message = message.Substring(2, message.Length - 2);
            }

            // Only the first two segments are used: "VolumeChanged#42" gives command
            // "VolumeChanged" and value "42", "Ping" gives an empty value, and text after a second
            // '#' is dropped.
            var splitted = message.Split('#');
            var command = splitted[0];
            var value = splitted.Length > 1 ? splitted[1] : string.Empty;

            // Commands other than these two are ignored.
            switch (command)
            {
                case "VolumeChanged":
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    // Non-numeric text such as "loud", or a number outside the int range, fails
                    // TryParse and no volume is applied.
                    var volumeParsed = int.TryParse(value, out var volume);
                    if (volumeParsed)
                    {
                        commandExecutor.VolumeChangedExecutor.ExecuteVolumeChanged(volume);
                    }

                    break;
                case "PlayerStateChanged":
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    ChangePlayerState(value);
                    break;
            }
        }
    }
}
