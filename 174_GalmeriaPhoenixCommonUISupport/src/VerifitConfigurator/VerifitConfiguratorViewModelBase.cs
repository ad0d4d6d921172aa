using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Preferences; // PreferenceChangedEvent
 
namespace Galmeria.Phoenix.CommonUI.Support.VerifitConfigurator
{
    /// <summary>
    /// Common base view model for Verifit configurator.
    /// </summary>
    public abstract class VerifitConfiguratorViewModelBase : PhoenixViewModelBase
    {
        /// <summary>
        /// Used both as the command Id and as the usage-log button name, so renaming it changes
        /// logged data.
        /// </summary>
        private const string ConfigureVerifitCommandId = "ConfigureVerifit";
        /// <summary>
        /// Compared with the AutoFit module preference; the command is only shown while this module
        /// is selected.
        /// </summary>
        private const string VerifitModuleId = "VerifitLink";

        private readonly Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager;
        private readonly Lazy<IAutoFitPreferencePathProvider> autoFitPreferencePathProvider;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IUsageLoggingCommon> usageLogger;

        /// <summary>
        /// The expected flow is Idle, then InProgress through connect, setup and disconnect, then
        /// back to Idle. Faulted parks the flow until an error dialog option is chosen. Cancelling
        /// marks a disconnect requested from an error dialog.
        /// </summary>
        private enum ProcessStatus
        {
            Idle, // Configuration process is not started or it is finished.
            InProgress, // Configuration process is in progress.
            Faulted, // Error occurs during configuration process.
            Cancelling // Configuration process is being cancelled
        }

        /// <summary>
        /// Tracks only whether this flow has seen the device connect. Retry and Cancel use it to
        /// decide whether to redo setup or reconnect, and whether to disconnect or just finish.
        /// </summary>
        private enum ConnectionStatus
        {
            Connected, // Configuration device is connected.
            Disconnected // Configuration device is disconnected.
        }

        private ProcessStatus processStatus;
        private ConnectionStatus connectionStatus;
        private bool hasConnectedInstruments;
        private bool isAvailable;

        /// <summary>
        /// Gets the address which is used to connect with Verifit.
        /// </summary>
        /// <returns>Address of Verifit unit.</returns>
        protected abstract string GetDeviceAddress();

        /// <summary>
        /// Gets the maximum allowed stimuli sound pressure level.
        /// </summary>
        /// <returns>Maximum allowed stimuli sound pressure level.</returns>
        protected abstract int GetMaxSPL();

        /// <summary>
        /// Shows the connecting dialog.
        /// </summary>
        protected abstract void ShowConnectingDialog();

        /// <summary>
        /// Closes the connecting dialog.
        /// </summary>
        protected abstract void CloseConnectingDialog();

        /// <summary>
        /// Shows the success dialog.
        /// </summary>
        protected abstract void ShowSuccessDialog();

        /// <summary>
        /// Gets the error message corresponding to given error information.
        /// </summary>
        /// <param name="errorInfo">Error information.</param>
        /// <returns>Error message.</returns>
        protected abstract string GetErrorMessage(DeviceErrorInfo errorInfo);

        /// <summary>
        /// Gets the unknown error message corresponding to given error information.
        /// </summary>
        /// <param name="errorInfo">Error information.</param>
        /// <returns>Error message.</returns>
        protected abstract string GetUnknownErrorMessage(DeviceErrorInfo errorInfo);

        /// <summary>
        /// Shows the Verifit error dialog.
        /// </summary>
        /// <param name="commands">Error options.</param>
        protected abstract void ShowVerifitNetworkErrorDialog(Dictionary<string, Action> commands);

        /// <summary>
        /// Gets the title of error dialog corresponding to given error information.
        /// </summary>
        /// <param name="errorInfo">Error information.</param>
        /// <returns>Title of error dialog.</returns>
        protected abstract string GetErrorDialogTitle(DeviceErrorInfo errorInfo);

        /// <summary>
        /// Shows the error dialog.
        /// </summary>
        /// <param name="title">Title of error dialog.</param>
        /// <param name="message">Message of error dialog.</param>
        /// <param name="deviceErrorInfo">Error information.</param>
        protected abstract void ShowErrorDialog(
            string title,
            string message,
            DeviceErrorInfo deviceErrorInfo);

        /// <summary>
        /// Gets the name of this view.
        /// It is used in context of usage logging.
        /// </summary>
        public string VerifitConfiguratorViewName { get; set; }

        /// <summary>
        /// Gets the "Configure Verifit" command.
        /// </summary>
        public IUICommand ConfigureVerifitCommand { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VerifitConfiguratorViewModelBase"/> class.
        /// </summary>
        /// <param name="viewModelSupport">Support of view model.</param>
        /// <param name="autoFitPreferenceManager">Provides functionality for operating with preferences for the AutoFit feature.</param>
        /// <param name="autoFitPreferencePathProvider"> Auto fit module selection</param>
        /// <param name="connectedSidesInfo">Provides info about connected instruments.</param>
        /// <param name="clfsManager">Provides functionality for Verifit CLFS.</param>
        /// <param name="usageLogger">Usage logger.</param>
        protected VerifitConfiguratorViewModelBase(
            IViewModelSupport viewModelSupport,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
            Lazy<IAutoFitPreferencePathProvider> autoFitPreferencePathProvider,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IClfsManager> clfsManager,
            Lazy<IUsageLoggingCommon> usageLogger)
            : base(viewModelSupport)
        {
            this.autoFitPreferenceManager = autoFitPreferenceManager;
            this.autoFitPreferencePathProvider = autoFitPreferencePathProvider;
            this.connectedSidesInfo = connectedSidesInfo;
            this.clfsManager = clfsManager;
            this.usageLogger = usageLogger;
        }

        /// <summary>
        /// Initializes the view model.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Availability is read once here and afterwards only updated by OnPreferenceChanged.
            this.isAvailable = autoFitPreferenceManager.Value.GetModuleName() == VerifitModuleId;
            // Seeds the instrument flag; without it the command would stay disabled until the
            // first ConnectedSidesChangedEvent.
            this.hasConnectedInstruments = this.connectedSidesInfo
                .Value
                .ConnectedSides
                .Any();
        }

        /// <summary>
        /// Adds the commands.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            // The command is enabled only while Idle with an instrument connected, and visible
            // only when the Verifit module is selected.
            this.ConfigureVerifitCommand = new UICommand(
                this.ExecuteConfigureVerifit,
                this.CanExecuteConfigureVerifit,
                this.IsConfigureVerifitAvailable)
            {
                Id = ConfigureVerifitCommandId, 
                LabelKey = "String.VerifitConfigurator.ConfigureVerifit.Label",
                DescriptionKey = "String.VerifitConfigurator.ConfigureVerifit.Description"
            };
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Handlers run on the publishing thread, so dialog calls in them run there too.
            this.SubscribeToEvent<PreferenceChangedEvent>(this.OnPreferenceChanged, EventThread.PublisherThread);
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged, EventThread.PublisherThread);
            this.SubscribeToEvent<DeviceConnectedEvent>(this.OnDeviceConnected, EventThread.PublisherThread);
            this.SubscribeToEvent<DeviceConfigurationChangedEvent>(this.OnDeviceConfigurationChanged, EventThread.PublisherThread);
            this.SubscribeToEvent<DeviceDisconnectedEvent>(this.OnDeviceDisconnected, EventThread.PublisherThread);
            this.SubscribeToEvent<DeviceConnectionLostEvent>(this.OnDeviceConnectionLost, EventThread.PublisherThread);
            this.SubscribeToEvent<DeviceErrorOccurredEvent>(this.OnDeviceErrorOccured, EventThread.PublisherThread);
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<PreferenceChangedEvent>(this.OnPreferenceChanged);
            this.UnsubscribeFromEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged);
            this.UnsubscribeFromEvent<DeviceConnectedEvent>(this.OnDeviceConnected);
            this.UnsubscribeFromEvent<DeviceConfigurationChangedEvent>(this.OnDeviceConfigurationChanged);
            this.UnsubscribeFromEvent<DeviceDisconnectedEvent>(this.OnDeviceDisconnected);
            this.UnsubscribeFromEvent<DeviceConnectionLostEvent>(this.OnDeviceConnectionLost);
            this.UnsubscribeFromEvent<DeviceErrorOccurredEvent>(this.OnDeviceErrorOccured);
        }
        
        /// <summary>
        /// Executes the "Configure Verifit" command.
        /// </summary>
        private void ExecuteConfigureVerifit()
        {
            this.LogConfigureVerifitCommandExecuted();
            this.StartConfiguration();
        }

        /// <summary>
        /// Determines whether the "Configure Verifit" command can be executed.
        /// </summary>
        /// <returns>True if the "Configure Verifit" command can be executed, otherwise false.</returns>
        private bool CanExecuteConfigureVerifit() => this.processStatus == ProcessStatus.Idle && this.hasConnectedInstruments;

        /// <summary>
        /// Determines whether the "Configure Verifit" command should be displayed.
        /// </summary>
        /// <returns>True if "Configure Verifit" command should be displayed, otherwise false.</returns>
        private bool IsConfigureVerifitAvailable() => this.isAvailable;

        /// <summary>
        /// Handles the preference changed event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            // Other preference changes are ignored; only the AutoFit module selection affects
            // availability.
            if (!e.Path.Equals(this.autoFitPreferencePathProvider.Value.SelectedModule))
            {
                return;
            }
            this.isAvailable = this.autoFitPreferenceManager.Value.GetModuleName() == VerifitModuleId;
            // Refresh re-evaluates both visibility and enabled state.
            this.ConfigureVerifitCommand.Refresh();
        }

        /// <summary>
        /// Handles the connected sides changed event.
        /// </summary>
        /// <param name="e">The ConnectedSidesChangedEvent event data.</param>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            this.hasConnectedInstruments = e.IsAnySideConnected();
            this.ConfigureVerifitCommand.Refresh();
        }

        /// <summary>
        /// Handles the device connected event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnDeviceConnected(DeviceConnectedEvent e)
        {
            // Device events from other fitting sessions, or arriving outside a running
            // configuration, are ignored.
            if (e.FittingSessionId != this.ActiveFittingSessionId
                || this.processStatus != ProcessStatus.InProgress)
            {
                return;
            }

            this.connectionStatus = ConnectionStatus.Connected;
            // The flow moves from connect to setup; the setup result comes back as a
            // DeviceConfigurationChangedEvent.
            this.Configure();
        }

        /// <summary>
        /// Handles the device configuration changed event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnDeviceConfigurationChanged(DeviceConfigurationChangedEvent e)
        {
            // The configuration change only counts as this run's setup result once the device has
            // connected in this run.
            if (e.FittingSessionId != this.ActiveFittingSessionId
                || this.processStatus != ProcessStatus.InProgress
                || this.connectionStatus != ConnectionStatus.Connected)
            {
                return;
            }

            // Setup is done, so the device is disconnected; completion is reported by
            // OnDeviceDisconnected.
            this.Disconnect();
        }

        /// <summary>
        /// Handles the device disconnected event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnDeviceDisconnected(DeviceDisconnectedEvent e)
        {
            // "&&" binds tighter than "||". The event is handled for this session, while
            // InProgress or Cancelling, and only if the device was connected.
            if (e.FittingSessionId != this.ActiveFittingSessionId
                || this.processStatus != ProcessStatus.InProgress 
                && this.processStatus != ProcessStatus.Cancelling
                || this.connectionStatus != ConnectionStatus.Connected)
            {
                return;
            }
            
            this.connectionStatus = ConnectionStatus.Disconnected;
            // Only a normal run ends with the success dialog. A cancel started from an error
            // dialog finalizes silently.
            if (this.processStatus == ProcessStatus.InProgress)
            {
                this.CloseConnectingDialog();
                this.ShowSuccessDialog();
            }
            
            // Closes the session and returns to Idle in both the success and the cancel case.
            this.FinalizeConfiguration();
        }

        /// <summary>
        /// Handles the device connection lost event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnDeviceConnectionLost(DeviceConnectionLostEvent e)
        {
            // Only matters if this flow had reached the connected state.
            if (e.FittingSessionId != this.ActiveFittingSessionId
                || this.connectionStatus != ConnectionStatus.Connected)
            {
                return;
            }

            // Marking the device disconnected makes later Retry or Cancel choices reconnect or
            // finish, instead of redoing setup or disconnecting.
            this.connectionStatus = ConnectionStatus.Disconnected;

            // No finalize step there, because standard disconnect event is followed after this.
            // If It is not the manual cancel case, check the OnDeviceDisconnected.
            this.CloseConnectingDialog();
            
            // Error showing is skipped there, to avoid showing of error message too earlier,
            // because standard disconnect event is followed after this.
            // In this case, close connecting dialog would be overwrite opened error dialog.
        }

        /// <summary>
        /// Handles the device error occured event.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnDeviceErrorOccured(DeviceErrorOccurredEvent e)
        {
            // Once Faulted, further errors are dropped, so only one error dialog is open per
            // failure.
            if (e.FittingSessionId != this.ActiveFittingSessionId
                || this.processStatus == ProcessStatus.Faulted)
            {
                return;
            }

            // Faulted stops the connect, setup and disconnect handlers from advancing the flow
            // until a dialog option sets the status again.
            this.processStatus = ProcessStatus.Faulted;

            this.CloseConnectingDialog();

            // A failed connection gets its own dialog offering reconnect or cancel; every other
            // error gets the generic dialog.
            if (e.ErrorData.DeviceErrorType == DeviceErrorType.DeviceConnectionFailed)
            {
                var errorActions = this.GetErrorActions(e.ErrorData);
                this.ShowVerifitNetworkErrorDialog(errorActions);
            }
            else
            {
                // The unknown-error text is used only when the device supplied non-blank details;
                // otherwise the regular message for the error is shown.
                var message = e.ErrorData.DeviceErrorType == DeviceErrorType.UnknownError
                              && !string.IsNullOrWhiteSpace(e.ErrorData.DetailsMessage)
                                  ? this.GetUnknownErrorMessage(e.ErrorData)
                                  : this.GetErrorMessage(e.ErrorData);

                this.ShowErrorDialog(
                    this.GetErrorDialogTitle(e.ErrorData),
                    message,
                    e.ErrorData);

                // No finalize step there, because standard disconnect event is followed after this.
                // If It is not the manual cancel case, check the OnDeviceDisconnected.
            }
        }

        /// <summary>
        /// Logs the "Configure Verifit" command executed usage.
        /// </summary>
        private void LogConfigureVerifitCommandExecuted()
        {
            this.usageLogger.Value.ButtonClicked(ConfigureVerifitCommandId, this.VerifitConfiguratorViewName, null);
        }

        /// <summary>
        /// Starts the configuration procedure.
        /// </summary>
        private void StartConfiguration()
        {
            // The status is set and the command refreshed before any device call, so the command
            // is already disabled if the call raises events at once.
            this.processStatus = ProcessStatus.InProgress;
            this.ConfigureVerifitCommand.Refresh();
            // The session is opened only here; retries go through Connect and reuse the open
            // session.
            this.OpenSession();
            this.Connect();
        }

        /// <summary>
        /// Opens the Verifit CLFS session.
        /// </summary>
        private void OpenSession()
        {
            this.clfsManager.Value.OpenSession(this.ActiveFittingSessionId);
        }

        /// <summary>
        /// Connects the Verifit device.
        /// </summary>
        private void Connect()
        {
            // Reset so that a retry after a lost connection waits again for DeviceConnectedEvent
            // before setup.
            this.connectionStatus = ConnectionStatus.Disconnected;
            // The connecting dialog stays open across connect, setup and disconnect. It is closed
            // on success, on error or on connection loss.
            this.ShowConnectingDialog();
            this.clfsManager.Value.Connect(
                this.ActiveFittingSessionId,
                this.GetDeviceConfiguration());
        }

        /// <summary>
        /// Gets the Verifit device configuration.
        /// </summary>
        /// <returns>Verifit device configuration.</returns>
        private VerifitDeviceConfiguration GetDeviceConfiguration()
        {
            return new VerifitDeviceConfiguration
            {
                Address = this.GetDeviceAddress(),
                MaxSPL = this.GetMaxSPL()
            };
        }

        /// <summary>
        /// Configures the Verifit device.
        /// </summary>
        private void Configure()
        {
            // The only setup applied by this flow is measuring the RECD source.
            var configuration = new VerifitConfiguration
            {
                RECDSource = RECDSource.VerifitMeasured
            };
            this.clfsManager.Value.SetDeviceSetup(this.ActiveFittingSessionId, configuration);
        }

        /// <summary>
        /// Disconnects the Verifit device.
        /// </summary>
        private void Disconnect()
        {
            this.clfsManager.Value.Disconnect(this.ActiveFittingSessionId);
        }
        
        /// <summary>
        /// Finalizes the configuration.
        /// </summary>
        private void FinalizeConfiguration()
        {
            // The session is closed before returning to Idle, so a new start opens a fresh
            // session.
            this.CloseSession();
            this.processStatus = ProcessStatus.Idle;
            this.ConfigureVerifitCommand.Refresh();
        }

        /// <summary>
        /// Closes the Verifit CLFS session.
        /// </summary>
        private void CloseSession()
        {
            this.clfsManager.Value.CloseSession(this.ActiveFittingSessionId);
        }

        /// <summary>
        /// Gets the error commands which meet the needs of a particular conflict error, depending on whether the device is connected or not.
        /// The commands are filled with Retry, Cancel and Verifit Link options that are relevant to the actions performed on the error dialog.
        /// The relevant error options are added depending on whether the device is connected or not.
        /// </summary>
        /// <param name="deviceErrorInfo">Error information.</param>
        /// <returns>Error commands.</returns>
        protected IEnumerable<IUICommand> GetErrorCommands(DeviceErrorInfo deviceErrorInfo)
        {
            // Initialize the error commands list
            var commands = new List<IUICommand>();

            // For a failed connection the only choices are reconnect or finish; CanRetry and the
            // connection state are not consulted.
            if (deviceErrorInfo.DeviceErrorType == DeviceErrorType.DeviceConnectionFailed)
            {
                commands.Add(
                    new UICommand(
                        this.ContinueWith(this.Connect))
                    {
                        Id = "ConnectVerifit",
                        LabelKey = "String.Common.Command.ConnectVerifit.Label",
                        IsPreferred = true
                    });

                commands.Add(
                    new UICommand(this.FinalizeConfiguration)
                    {
                        Id = "Cancel",
                        LabelKey = "String.Common.Command.Cancel.Label"
                    });

                return commands;
            }

            // Add retry option if an error case is fixable
            if (deviceErrorInfo.CanRetry)
            {
                // The retry target depends on how far the flow got. Connected redoes setup only;
                // otherwise it reconnects.
                commands.Add(
                    this.connectionStatus == ConnectionStatus.Connected 
                        ? new UICommand(
                            this.ContinueWith(this.Configure))
                        {
                            Id = "Retry",
                            LabelKey = "String.Common.Command.Retry.Label",
                            IsPreferred = true
                        }
                        : new UICommand(
                            this.ContinueWith(this.Connect))
                        {
                            Id = "Retry",
                            LabelKey = "String.Common.Command.Retry.Label",
                            IsPreferred = true
                        });
            }

            // When connected, cancel must disconnect first; the Cancelling status then makes
            // OnDeviceDisconnected finalize without the success dialog. When not connected, it
            // finishes straight away.
            commands.Add(
                this.connectionStatus == ConnectionStatus.Connected
                    ? new UICommand(this.CancelWith(this.Disconnect))
                    {
                        Id = "Cancel",
                        LabelKey = "String.Common.Command.Cancel.Label"
                    }
                    : new UICommand(this.FinalizeConfiguration)
                    {
                        Id = "Cancel",
                        LabelKey = "String.Common.Command.Cancel.Label"
                    });

            return commands;
        }

        /// <summary>
        /// Gets the error actions which meet the needs of a particular conflict error, depending on whether the device is connected or not.
        /// The actions are filled with Retry, Cancel and Verifit Link options that are relevant to the actions performed on the error dialog.
        /// The relevant error options are added depending on whether the device is connected or not.
        /// </summary>
        /// <param name="deviceErrorInfo">Error information.</param>
        /// <returns>Error actions.</returns>
        protected Dictionary<string, Action> GetErrorActions(DeviceErrorInfo deviceErrorInfo)
        {
            // Initialize the error actions dictionary
            var errorActions = new Dictionary<string, Action>();

            // Keys are added at most once per path, so Dictionary.Add never meets a duplicate key.
            // This mirrors GetErrorCommands and should stay in step with it.
            if (deviceErrorInfo.DeviceErrorType == DeviceErrorType.DeviceConnectionFailed)
            {
                errorActions.Add(
                    "ConnectVerifit",
                    this.ContinueWith(this.Connect));
                errorActions.Add(
                    "Cancel",
                    this.FinalizeConfiguration);

                return errorActions;
            }

            // Add retry option if an error case is fixable
            if (deviceErrorInfo.CanRetry)
            {
                // The connection state is read when the dialog is built, not when the option is
                // chosen.
                errorActions.Add(
                    "Retry",
                    this.connectionStatus == ConnectionStatus.Connected
                        ? this.ContinueWith(this.Configure)
                        : this.ContinueWith(this.Connect));
            }

            errorActions.Add(
                "Cancel",
                this.connectionStatus == ConnectionStatus.Connected
                    ? this.CancelWith(this.Disconnect)
                    : this.FinalizeConfiguration);

            return errorActions;
        }

        /// <summary>
        /// Wraps the action by action which set in progress status.
        /// </summary>
        /// <param name="action">Action of error option.</param>
        /// <returns>Wrapped error option action.</returns>
        private Action ContinueWith(Action action)
        {
            // Setting InProgress before the action lets the connect, setup and disconnect handlers
            // accept events again after a fault.
            return () =>
            {
                this.processStatus = ProcessStatus.InProgress;
                action();
            };
        }

        /// <summary>
        /// Wraps the action by action which set cancelling status.
        /// </summary>
        /// <param name="action">Action of error option.</param>
        /// <returns>Wrapped error option action.</returns>
        private Action CancelWith(Action action)
        {
            return () =>
            {
                // Cancelling is set before disconnecting, so the resulting disconnect event is
                // treated as a cancel and not as success.
                this.processStatus = ProcessStatus.Cancelling;
                action();
            };
        }
    }
}
