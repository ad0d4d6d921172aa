/*
 * Connects the application to an office data provider and relays office events back to it through
 * IOfficeSystemCallback. Connect builds an IOfficeSystem, or reuses the one registered in
 * IOasConnectionManager under the caller's key, then connects it and subscribes to its events. It
 * reports the result and capabilities to the callbacks. Later queries and replies look that system
 * up again by the same key, so they depend on Connect having run first. Disconnect undoes the
 * subscriptions and unregisters the system. A shared time mark, checked through
 * IOfficeSystemTimingChecks, throttles new-audiogram notifications.
 */
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [Export("Implementation", typeof(IOfficeSystemManager), IsSingleton = true)]
    internal class OfficeSystemManager : IOfficeSystemManager, ILoggable
    {
        /// <summary>
        /// Resolved only when a callback is first raised, not at construction.
        /// </summary>
        private readonly Lazy<IOfficeSystemCallback> callbacks;
        private readonly IOasDataProviderFactory oasDataProviderFactory;
        private readonly IOasConnectionManager oasConnectionManager;
        private readonly IEnvironmentWrapper environmentWrapper;
        private readonly IOfficeSystemTimingChecks officeSystemTimingChecks;

        /// <summary>
        /// Set when a module connects and after each forwarded new-audiogram notification. Until
        /// then it holds DateTime.MinValue, so a first check against it passes.
        /// </summary>
        private DateTime dateTimeMark;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public OfficeSystemManager(
            Lazy<IOfficeSystemCallback> callbacks,
            IOasDataProviderFactory oasDataProviderFactory,
            IOasConnectionManager oasConnectionManager,
            IEnvironmentWrapper environmentWrapper,
            IOfficeSystemTimingChecks officeSystemTimingChecks,
            [Instance(IsOptional = true)] ILogging<OfficeSystemManager>? logging = null)
        {
            this.callbacks = callbacks;
            this.oasDataProviderFactory = oasDataProviderFactory;
            this.oasConnectionManager = oasConnectionManager;
            this.environmentWrapper = environmentWrapper;
            this.officeSystemTimingChecks = officeSystemTimingChecks;
            Logging = logging;
        }

        public OfficeConnectionKey Connect(OfficeConnectionParameters connectionParameters)
        {
            // The key starts as Unknown and is filled in by ConnectToOasDataProvider; the same
            // instance is what gets registered, reported and returned.
            var officeConnectionKey = new OfficeConnectionKey
            {
                ConnectionData = connectionParameters.ApplicationGuid,
                ModuleId = connectionParameters.ModuleId,
                ConnectionStatus = OfficeConnectionStatus.Unknown,
            };

            OfficeCapabilities officeCapabilities;
            try
            {
                ConnectToOasDataProvider(officeConnectionKey, connectionParameters);

                if (officeConnectionKey.ConnectionStatus == OfficeConnectionStatus.Success)
                {
                    this.Log().Warn("Office successfully connected to {0}", connectionParameters.Provider);
                }
                else
                {
                    this.Log().Warn("Office connection to {0} failed: {1}", connectionParameters.Provider, officeConnectionKey.ConnectionStatus);
                }
            }
            catch (Exception exception)
            {
                // Any exception during connection is logged and turned into a Failure status
                // instead of reaching the caller.
                this.Log().Warn(FormattableString.Invariant($"Office connection to {connectionParameters.Provider} failed with exception"), exception);
                officeConnectionKey.ConnectionStatus = OfficeConnectionStatus.Failure;
            }

            // Capabilities are only queried for a successful connection; otherwise a default
            // OfficeCapabilities is reported.
            officeCapabilities = officeConnectionKey.ConnectionStatus == OfficeConnectionStatus.Success
                ? GetOfficeCapabilities(officeConnectionKey) : new OfficeCapabilities();

            // Connected is raised on failure too, so the callbacks always learn the final status.
            callbacks.Value.Connected(officeConnectionKey, officeCapabilities);

            return officeConnectionKey;
        }

        public OfficeModuleDescriptor[] GetModuleList(OfficeConnectionKey connectionKey, OfficeModuleType moduleType)
        {
            var connection = oasConnectionManager.GetConnection(connectionKey);
            // Modules are only listed for a connected system and the Patient module type; any
            // other case gets an empty array.
            if (connection.IsConnected() && moduleType == OfficeModuleType.Patient)
            {
                return connection.ModuleManager.AvailableModules.Select(module =>
                    {
                        var moduleDescriptor = new OfficeModuleDescriptor();
                        moduleDescriptor.ModuleName = module.ModuleName;
                        // Standalone providers identify a module by its name, others by its index
                        // as text, e.g. index 2 gives ModuleId "2".
                        moduleDescriptor.ModuleId = connection.DataProvider.CurrentConnectionKey.Provider == DataProviderId.Standalone
                            ? module.ModuleName
                            : FormattableString.Invariant($"{module.ModuleIndex}");
                        return moduleDescriptor;
                    }).ToArray();
            }
            else
            {
                return Array.Empty<OfficeModuleDescriptor>();
            }
        }

        public void Disconnect(OfficeConnectionKey connection)
        {
            // The provider connection is torn down before the callbacks hear of it.
            DisconnectFromOasDataProvider(connection);
            callbacks.Value.Disconnected(connection);
            this.Log().Debug("Office successfully disconnected");
        }

        public void AbortAllOperations(OfficeConnectionKey connection)
        {
            oasConnectionManager.RequestAbort(connection);
        }

        public OfficeCapabilities GetOfficeCapabilities(OfficeConnectionKey connection)
        {
            var oasConnection = oasConnectionManager.GetConnection(connection);
            IOasDataProvider? dataProvider = null;
            if (oasConnection != null)
            {
                dataProvider = oasConnection.DataProvider;
            }

            // With no registered connection every flag is false and MaxFastViewSize is 0. The
            // three client-related flags all come from HasClientManager.
            return new OfficeCapabilities
            {
                CanChangeActiveClient = dataProvider != null ? dataProvider.HasClientManager() : false,
                CanChangeClientData = dataProvider != null ? dataProvider.HasClientManager() : false,
                CanRemoveSessions = dataProvider != null ? dataProvider.HasClientManager() : false,
                CanProcessFastViews = dataProvider is not null ? dataProvider.SupportsFastView() : false,
                MaxFastViewSize = dataProvider is not null ? dataProvider.MaxFastViewSize : 0,
            };
        }

        public OfficeSummary GetOfficeSummary()
        {
            var officeSummary = new OfficeSummary();

            // Generic is kept when neither marker appears on the command line.
            officeSummary.Launcher = OfficeId.Generic;

            string[] commandLineArgs = environmentWrapper.GetCommandLineArgs();

            foreach (var arg in commandLineArgs)
            {
                this.Log().Debug("Command line arg: '{0}'", arg);
            }

            // The arguments are joined and upper-cased so the markers match regardless of case or
            // which argument holds them.
            string commandLine = string.Join(" ", commandLineArgs).ToUpperInvariant();
            if (commandLine.Contains("NOAHMODULEAPI"))
            {
                officeSummary.Launcher = OfficeId.Noah;
            }

            // Checked after the Noah marker, so when both markers appear the launcher becomes
            // OneOffice.
            if (commandLine.Contains("EMBEDDING"))
            {
                officeSummary.Launcher = OfficeId.OneOffice;
            }

            this.Log().Debug("Launcher found: {0}", officeSummary.Launcher);
            return officeSummary;
        }

        public OfficeServerMachineSummary GetOfficeServerMachineSummary(OfficeConnectionKey connectionKey)
        {
            // Name stays null when no connection is registered for the key.
            var oasDataProvider = oasConnectionManager.GetConnection(connectionKey)?.DataProvider;

            return new OfficeServerMachineSummary
            {
                Name = oasDataProvider != null ? oasDataProvider.GetServerMachineName() : null,
            };
        }

        public void NoahDisconnectRequestReply(OfficeConnectionKey connection, bool acceptToDisconnect)
        {
            var officeSystem = oasConnectionManager.GetConnection(connection);
            // Passes the user's answer to an earlier NoahDisconnectRequest callback back to the
            // office system.
            officeSystem.DisconnectRequestReply(acceptToDisconnect);
        }

        public void NoahSwitchPatientRequestReply(OfficeConnectionKey connection, bool acceptToSwitchPatient)
        {
            var officeSystem = oasConnectionManager.GetConnection(connection);
            // Passes the user's answer to an earlier NoahSwitchPatientRequest callback back to the
            // office system.
            officeSystem.SwitchPatientRequestReply(acceptToSwitchPatient);
        }

        private void ConnectToOasDataProvider(OfficeConnectionKey officeConnectionKey, OfficeConnectionParameters connectionParameters)
        {
            // Translates the caller's parameters into the data provider's key. Connect reports its
            // outcome back through this object's OasConnectionStatus.
            var connectionKey = new ConnectionKey
            {
                ApplicationGuid = connectionParameters.ApplicationGuid,
                ConnectionString = connectionParameters.ConnectionString,
                ModuleId = connectionParameters.ModuleId,
                Provider = OfficeConvert.Convert(connectionParameters.Provider),
                UserName = connectionParameters.UserName,
            };

            IOfficeSystem? officeSystem = null;
            // An existing system under the same key is reused; otherwise a new one is created and
            // registered before connecting, so other calls can find it.
            if (oasConnectionManager.ConnectionExists(officeConnectionKey))
            {
                officeSystem = oasConnectionManager.GetConnection(officeConnectionKey);
            }
            else
            {
                officeSystem = oasDataProviderFactory.CreateOfficeSystem();
                oasConnectionManager.RegisterConnection(officeConnectionKey, officeSystem);
            }

            // These handlers are attached whatever the connect outcome, and
            // DisconnectFromOasDataProvider removes them again.
            officeSystem.DisconnectRequest += this.OnDisconnectRequest;
            officeSystem.SwitchPatientRequest += this.OnSwitchPatientRequest;
            officeSystem.SwitchPatientComplete += this.OnSwitchPatientCompleted;

            officeSystem.Connect(connectionKey);
            // Connect leaves its status on connectionKey, so it is read back from there.
            officeConnectionKey.ConnectionStatus = OfficeConvert.ToOfficeConnectionStatus(connectionKey.OasConnectionStatus);

            // Anything short of ModuleConnected skips the fitting session hooks and the time mark.
            if (connectionKey.OasConnectionStatus != OasConnectionStatus.ModuleConnected)
            {
                return;
            }

            // Only Noah3 and Noah4 providers get audiogram and client-data hooks on the active
            // fitting session; Disconnect checks the same two providers when unhooking.
            if (officeSystem.DataProvider.CurrentConnectionKey.Provider == DataProviderId.Noah3 ||
                officeSystem.DataProvider.CurrentConnectionKey.Provider == DataProviderId.Noah4)
            {
                var fittingSession = officeSystem.DataProvider.GetActiveClient().GetActiveFittingSession();
                fittingSession.NewAudiogram += this.OnNoahNewAudiogram;
                fittingSession.ClientDataChanged += this.OnNoahClientDataChanged;
            }

            // Set time mark only when the module is connected, because OnNewAudiogarm can be
            // triggered before ModuleConnected event.
            SetTimeMark();
        }

        private void OnDisconnectRequest(object sender, EventArgs eventArgs)
        {
            // Only events sent by a data provider can be mapped to a connection key; others are
            // dropped.
            if (sender is not IOasDataProvider oasDataProvider)
            {
                return;
            }

            // The key is rebuilt from the provider's current connection, with no status, so the
            // callback can tell which connection asks.
            var officeConnectionKey = new OfficeConnectionKey
            {
                ModuleId = oasDataProvider.CurrentConnectionKey.ModuleId,
                ConnectionData = oasDataProvider.CurrentConnectionKey.ApplicationGuid,
            };

            callbacks.Value.NoahDisconnectRequest(officeConnectionKey);
        }

        private void OnSwitchPatientRequest(object sender, EventArgs eventArgs)
        {
            if (sender is not IOasDataProvider oasDataProvider)
            {
                return;
            }

            var officeConnectionKey = new OfficeConnectionKey
            {
                ModuleId = oasDataProvider.CurrentConnectionKey.ModuleId,
                ConnectionData = oasDataProvider.CurrentConnectionKey.ApplicationGuid,
            };

            callbacks.Value.NoahSwitchPatientRequest(officeConnectionKey);
        }

        /// <summary>
        /// shouldSwitch is passed through unchanged as the outcome of the patient switch.
        /// </summary>
        private void OnSwitchPatientCompleted(object sender, bool shouldSwitch)
        {
            if (sender is not IOasDataProvider oasDataProvider)
            {
                return;
            }

            var officeConnectionKey = new OfficeConnectionKey
            {
                ModuleId = oasDataProvider.CurrentConnectionKey.ModuleId,
                ConnectionData = oasDataProvider.CurrentConnectionKey.ApplicationGuid,
            };

            callbacks.Value.NoahSwitchPatientCompleted(officeConnectionKey, shouldSwitch);
        }

        private void DisconnectFromOasDataProvider(OfficeConnectionKey officeConnectionKey)
        {
            // The abort is requested before taking the connection lock, so running operations can
            // finish and release it.
            oasConnectionManager.RequestAbort(officeConnectionKey);

            var officeSystem = oasConnectionManager.LockAndGetConnection(officeConnectionKey);

            if (officeSystem.IsConnected())
            {
                // Fitting session handlers are only removed while the system is still connected
                // and uses a Noah3 or Noah4 provider, which is when Connect attached them.
                if (officeSystem.DataProvider.CurrentConnectionKey.Provider == DataProviderId.Noah3 ||
                    officeSystem.DataProvider.CurrentConnectionKey.Provider == DataProviderId.Noah4)
                {
                    var fittingSession = officeSystem.DataProvider.GetActiveClient().GetActiveFittingSession();
                    fittingSession.NewAudiogram -= this.OnNoahNewAudiogram;
                    fittingSession.ClientDataChanged -= this.OnNoahClientDataChanged;
                }
            }

            officeSystem.DisconnectRequest -= this.OnDisconnectRequest;
            officeSystem.SwitchPatientRequest -= this.OnSwitchPatientRequest;
            officeSystem.SwitchPatientComplete -= this.OnSwitchPatientCompleted;

            // A clean disconnect leaves the status Unknown; only an OasDataProviderException sets
            // Failure. Other exceptions propagate and skip the unregister below.
            OfficeConnectionStatus officeConnectionStatus = OfficeConnectionStatus.Unknown;

            try
            {
                officeSystem.Disconnect();
            }
            catch (OasDataProviderException)
            {
                officeConnectionStatus = OfficeConnectionStatus.Failure;
            }

            officeConnectionKey.ConnectionStatus = officeConnectionStatus;

            // After this the key no longer resolves, so later lookups by it find no registered
            // connection.
            oasConnectionManager.UnregisterConnection(officeConnectionKey);
        }

        private void SetTimeMark()
        {
            this.dateTimeMark = DateTime.Now;
        }

        private void OnNoahClientDataChanged(object sender, OasEventArgs<string> eventArgs)
        {
            // Events without a payload cannot be mapped to a client and are ignored.
            if (this.callbacks == null || eventArgs?.Value == null)
            {
                return;
            }

            var clientId = OasEventArgsToOfficeClientId(eventArgs);

            this.callbacks.Value.ClientChanged(clientId);
        }

        private void OnNoahNewAudiogram(object sender, OasEventArgs<string> eventArgs)
        {
            if (this.callbacks == null || eventArgs?.Value == null)
            {
                return;
            }

            // Check the difference of last time we have raised an event.
            // We choose to ignore the event, if events are raised to close to each other.
            bool timeCheckOk = this.officeSystemTimingChecks.CanRaiseNoahAudiogramChanged(this.dateTimeMark);
            if (!timeCheckOk)
            {
                return;
            }

            var clientId = OasEventArgsToOfficeClientId(eventArgs);

            this.callbacks.Value.NewAudiogramAvailable(clientId);

            // The mark moves only when an event is actually forwarded, so dropped events do not
            // extend the quiet period.
            SetTimeMark();
        }

        private OfficeClientId OasEventArgsToOfficeClientId(OasEventArgs<string> eventArgs)
        {
            // The event payload is an XML-serialized ConnectionKey, which identifies the
            // registered connection to look up.
            ConnectionKey deserialized = Utility.Deserialize<ConnectionKey>(eventArgs.Value);
            var officeConnectionKey = new OfficeConnectionKey
            {
                ModuleId = deserialized.ModuleId,
                ConnectionData = deserialized.ApplicationGuid,
            };

            var oasConnection = oasConnectionManager.GetConnection(officeConnectionKey);

            // The client id comes from the connection's active client, not from the event itself.
            IClientId oasClientId = oasConnection.DataProvider.GetClientManager().GetActiveClientId();

            return new OfficeConvert(this.oasDataProviderFactory, this.Logging).ToClientId(officeConnectionKey, oasClientId);
        }
    }
}
