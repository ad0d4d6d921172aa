using System;
using Syrora.SoundStudio.Genie.PlayerIntegration;
using Syrora.SoundStudio.Logging;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// An abstract base class for integration methods that require to support the Legacy Genie Interface.
    /// </summary>
    /// <seealso cref="BaseIntegrator" />
    internal abstract class LegacyGenieInterfaceIntegrator : BaseIntegrator, ILegacyGenieInterfaceIntegrator
    {
        /// <summary>
        /// Sound Studio volume is a fraction and the host uses whole numbers, so 0.75 is sent as 75
        /// and 75 received becomes 0.75.
        /// </summary>
        private const int SoundStudioVolumeToGenieVolumeCoefficient = 100;

        private static readonly Logger<LegacyGenieInterfaceIntegrator> Logger = new NLogLogger<LegacyGenieInterfaceIntegrator>();

        // It must be static since after  Integration Manager destroys the current integrator, the socket must remain opened (to be reused later on).
        private static IGenesisSoundStudioWrapper genesisSoundStudioWrapper;

        private readonly GenesisSoundStudioWrapper.Factory genesisSoundStudioWrapperFactory;

        private readonly ISocketCommunicationClient genieSocketCommunicationClient;

        private readonly CommandsFromGenieExecutor commandsFromGenieExecutor;

        /// <summary>
        /// Initializes a new instance of the <see cref="LegacyGenieInterfaceIntegrator " /> class.
        /// </summary>
        /// <param name="applicationState">State of the application.</param>
        /// <param name="genieSocketCommunicationClient">The genie socket communication client.</param>
        /// <param name="genesisSoundStudioWrapperFactory">The genesis sound studio wrapper factory.</param>
        internal LegacyGenieInterfaceIntegrator(IApplicationState applicationState, ISocketCommunicationClient genieSocketCommunicationClient, GenesisSoundStudioWrapper.Factory genesisSoundStudioWrapperFactory) : base(applicationState)
        {
            // A factory is kept instead of a wrapper, because the wrapper is created only on the
            // first enable and then shared by every instance.
            this.genesisSoundStudioWrapperFactory = genesisSoundStudioWrapperFactory;
            this.genieSocketCommunicationClient = genieSocketCommunicationClient;

            // Each instance creates its own executor, but only the first one is passed to the
            // shared wrapper, so host commands go through the integrator that first created the
            // socket.
            this.commandsFromGenieExecutor = new CommandsFromGenieExecutor(this, applicationState);
        }

        /// <inheritdoc />
        public override void EnableIntegration(bool applicationStart, string cultureName, Guid? sceneOrSoundId)
        {
            // We need to do this as soon as possible so no unnecessary messages are send to Genie.
            base.EnableIntegration(applicationStart, cultureName, sceneOrSoundId);

            // START: Init comm with Genie Client

            // Since the client may be terminated before we are started, we will use this as a flag that specifies whether or not we should try to create the socket.
            if (genesisSoundStudioWrapper == null)
            {
                // We are here for the first time
                genesisSoundStudioWrapper = this.genesisSoundStudioWrapperFactory(this.commandsFromGenieExecutor);
            }
            else
            {
                // We need to restart the socket
                genesisSoundStudioWrapper.StartReceivingDataFromGenie();

                // Tell Genie we're alive.
                genesisSoundStudioWrapper.SendSoundStudioConnectedMessageToGenie();
            }

            // The connection to specific client may be terminated before we close the socket connection.
            genesisSoundStudioWrapper.ConnectionWithGenieLost += this.OnConnectionWithGenieLost;

            // END: Init comm with Genie Client

            // SEND INITIAL COMMANDS TO GENIE

            // Send the scene title.
            if (this.ApplicationState.CurrentScene != null)
            {
                // Caption and stopped state are sent only when a scene exists; the title may be
                // absent, in which case only the stopped state is sent.
                if (this.ApplicationState.CurrentScene.Title != null)
                {
                    this.SendCaptionChangedMessage(this.ApplicationState.CurrentScene.Title.Value);
                }

                // When started, the Sound Studio is always in the stopped state. Thus, no need to check current state and send the appropriate message, just send stopped.
                this.SendStoppedMessage();
            }

            // Send the current playing state.
            if (this.ApplicationState.IsPlaying)
            {
                // The playing message follows the stopped message, so the host ends up in the
                // actual player state.
                this.SendPlayingMessage();
            }
        }

        /// <inheritdoc />
        public override void DisableIntegration()
        {
            // Close all connections.
            genesisSoundStudioWrapper.CloseAllConnections();

            // Stop listening to Genie events.
            genesisSoundStudioWrapper.ConnectionWithGenieLost -= this.OnConnectionWithGenieLost;

            // The base call runs after the socket is closed, so the theme is reset only once the
            // host link is down.
            base.DisableIntegration();
        }

        /// <inheritdoc />
        public void SendPausedMessage()
        {
            // These messages go through the injected client, not through the static wrapper.
            this.genieSocketCommunicationClient.SendPausedMessage();
        }

        /// <inheritdoc />
        public void SendPlayingMessage()
        {
            this.genieSocketCommunicationClient.SendPlayingMessage();
        }

        /// <inheritdoc />
        public void SendStoppedMessage()
        {
            this.genieSocketCommunicationClient.SendStoppedMessage();
        }

        /// <inheritdoc />
        public void SendVolumeChangedMessage(double volume)
        {
            // The volume is scaled to whole numbers before it is sent.
            this.genieSocketCommunicationClient.SendVolumeChangedMessage(SoundStudioVolumeToGenieVolume(volume));
        }

        /// <inheritdoc />
        public void SendCaptionChangedMessage(string newCaption)
        {
            this.genieSocketCommunicationClient.SendCaptionChangedMessage(newCaption);
        }

        private static int SoundStudioVolumeToGenieVolume(double volume)
        {
            // The cast truncates toward zero, so 0.499 becomes 49, not 50.
            return (int)(SoundStudioVolumeToGenieVolumeCoefficient * volume);
        }

        private static double GenieVolumeToSoundStudioVolume(int volume)
        {
            // The division is done in double, so 33 gives 0.33 instead of an integer 0.
            return (double)volume / SoundStudioVolumeToGenieVolumeCoefficient;
        }

        /// <summary>
        /// Called when connection with genie is lost.
        /// </summary>
        /// <remarks>With this Sound Studio should close the integration.</remarks>
        private void OnConnectionWithGenieLost(object sender, EventArgs e)
        {
            Logger.Debug(nameof(this.OnConnectionWithGenieLost));

            // The socket is not closed here, so the static wrapper can restart it on the next
            // enable.
            genesisSoundStudioWrapper.ConnectionWithGenieLost -= this.OnConnectionWithGenieLost;

            // We need to reset the Legacy Genie Interface to Dummy.
            base.DisableIntegration();

            // Inform my parent that I am no longer.
            this.InvokeIntegrationAutomaticallyDisabled();
        }

        /// <summary>
        /// This executor runs host commands against the application state and passes false to Play,
        /// Pause and Stop.
        /// </summary>
        private class CommandsFromGenieExecutor : ISoundStudioCommandExecutorAccess, IChangeVolumeCommandExecutor, IChangePlayerStateCommandExecutor
        {
            private readonly IApplicationState applicationState;
            private readonly LegacyGenieInterfaceIntegrator legacyGenieInterfaceIntegrator;

            public CommandsFromGenieExecutor(LegacyGenieInterfaceIntegrator legacyGenieInterfaceIntegrator, IApplicationState applicationState)
            {
                this.legacyGenieInterfaceIntegrator = legacyGenieInterfaceIntegrator;
                this.applicationState = applicationState;
            }

            public IChangeVolumeCommandExecutor VolumeChangedExecutor => this;

            public IChangePlayerStateCommandExecutor PlayerStateChangedExecutor => this;

            public void ExecuteVolumeChanged(int volume)
            {
                this.applicationState.ChangeMasterVolume(GenieVolumeToSoundStudioVolume(volume));
            }

            public void ExecutePlayerStateChanged(SoundEngineState newState)
            {
                switch (newState)
                {
                    case SoundEngineState.Paused:
                        // A pause for a scene that is not playing is answered with stopped, so the
                        // host matches the player's real state.
                        if (this.applicationState.CurrentScene != null && this.applicationState.CurrentScene.IsPlaying)
                        {
                            this.applicationState.Pause(false);
                        }
                        else
                        {
                            // This fixes the bug where Genie would stay in Pause state whilst in fact it should be in Stopped state.
                            this.legacyGenieInterfaceIntegrator.SendStoppedMessage();
                        }

                        break;
                    case SoundEngineState.Playing:
                        // A play request is answered with stopped when there is no playable scene
                        // or playing is not available.
                        if (this.applicationState.CurrentScene != null && this.applicationState.CurrentScene.CanPlay && this.applicationState.IsPlayingAvailable)
                        {
                            this.applicationState.Play(false);
                        }
                        else
                        {
                            // This fixes the bug where Genie would stay in Pause state whilst in fact it should be in Stopped state.
                            this.legacyGenieInterfaceIntegrator.SendStoppedMessage();
                        }

                        break;
                    case SoundEngineState.Stopped:
                        // Stop without a scene is ignored and no message is sent back.
                        if (this.applicationState.CurrentScene != null)
                        {
                            this.applicationState.Stop(false);
                        }

                        break;
                }
            }
        }
    }
}
