namespace Galmeria.Phoenix.Application.Bootstrapper
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Security.Principal;
    using System.Configuration;
    using System.Threading;
    using System.Xml.Linq;
    using Syrora.MpConfig;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.Configuration.ComponentConfiguration;

    /// <summary>
    /// Sets up and initializes the office connection.
    /// </summary>
    internal class OfficeSetup : IOfficeSetup, IDisposable
    {
        private readonly IDbInitialization dbInitialization;
        private readonly OfficeToRemAdapter officeToRemAdapter;
        private bool disposed;

        private const string ComponentName = "Bootstrapper";
        private const string DocumentName = "Bootstrapper";

        // Named CurrentStandAloneDb not to conflict with re-using already existing database files
        private const string CurrentStandAloneDb = "StandAloneDb.sqlite";

        /// <summary>
        /// Gets the office system manager.
        /// </summary>
        /// <value>The office system.</value>
        private IOfficeSystemManager OfficeSystemManager { get; set; }

        /// <summary>
        /// Gets the application core event aggregator.
        /// </summary>
        /// <value>
        /// The application core event aggregator.
        /// </value>
        private IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Gets the logging service.
        /// </summary>
        /// <value>
        /// The logging service.
        /// </value>
        private ILogging Logging { get; set; }

        /// <summary>
        /// Gets the component details service.
        /// </summary>
        /// <value>
        /// The component configuration.
        /// </value>
        private IQueryComponentConfiguration ComponentConfiguration { get; }

        /// <summary>
        /// Gets or sets the variability model proxy.
        /// </summary>
        /// <value>
        /// The variability model proxy.
        /// </value>
        private IQueryVariabilityModel VariabilityModel { get; set; }

        /// <summary>
        /// Gets or sets the condition catalog.
        /// </summary>
        private IConditionCatalog ConditionCatalog { get; set; }


        /// <summary>
        /// Gets the connection key.
        /// </summary>
        public OfficeConnectionKey ConnectionKey { get; private set; }

        /// <summary>
        /// Get or Set the NoahDisconnectRequestEvent data
        /// </summary>
        public NoahDisconnectRequestEvent CachedNoahDisconnectRequestEvent { get; set; }

        /// <summary>
        /// The office disconnected event, it is reused for each connect/disconnect event.
        /// It is initialized as signaled, if no connect has been called at the time of disconnect
        /// </summary>
        private EventWaitHandle officeDisconnectEvent = new EventWaitHandle(true, EventResetMode.ManualReset);

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeSetup"/> class.
        /// </summary>
        /// <param name="officeSystemManager">The office system.</param>
        /// <param name="dbInitialization">The database initialization.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="variabilityModel">The variability model.</param>
        /// <param name="conditionCatalog">The Condition catalog.</param>
        /// <param name="logging">The logging.</param>
        /// <param name="componentConfiguration">The component configuration.</param>
        /// <param name="officeToRemAdapter">The office to REM adapter.</param>
        public OfficeSetup(IOfficeSystemManager officeSystemManager, IDbInitialization dbInitialization, IEventAggregator eventAggregator,  IQueryVariabilityModel variabilityModel, IConditionCatalog conditionCatalog, ILogging logging, IQueryComponentConfiguration componentConfiguration, OfficeToRemAdapter officeToRemAdapter)
        {
            this.dbInitialization = dbInitialization;
            this.officeToRemAdapter = officeToRemAdapter;
            this.OfficeSystemManager = officeSystemManager;
            this.EventAggregator = eventAggregator;
            this.VariabilityModel = variabilityModel;
            this.ConditionCatalog = conditionCatalog;
            this.Logging = logging;
            this.ComponentConfiguration = componentConfiguration;
        }

        /// <summary>
        /// Initializes the office.
        /// </summary>
        public void InitializeOffice()
        {
            using (Logging.CreatePerformanceSensor("PhoenixBootstrapper", "InitializeOffice"))
            {
                // Register the officeDisconnected event.
                EventAggregator.Subscribe<OfficeDisconnectedEvent>(OfficeDisconnectedEventHandler, EventThread.MainThread, true);
                // Both subscriptions run on the main thread. The disconnect handler sets the wait
                // handle that Dispose blocks on, so Dispose must not block that same thread while
                // waiting, or the wait can only end by timeout.
                this.EventAggregator.Subscribe<NoahDisconnectRequestEvent>(this.NoahDisconnectRequestEventHandler, EventThread.MainThread, true);

                XElement officeConfig = this.ComponentConfiguration.GetConfigurationDocument(ComponentName, DocumentName)
                        .Element("Office");

                // A fresh GUID per start identifies this application run to the office system.
                OfficeConfiguration officeConfiguration = new OfficeConfiguration(
                    Guid.NewGuid().ToString(),
                    GetModuleId(officeConfig),
                    WindowsIdentity.GetCurrent().Name);

                // Create the office connection parameters to be passed on office connection.
                OfficeConnectionParameters officeParams = new OfficeConnectionParameters
                {
                    ApplicationGuid = officeConfiguration.ApplicationGuid,
                    UserName = officeConfiguration.UserName,
                    ModuleId = officeConfiguration.ModuleId,
                    Provider = this.OfficeSystemManager.GetOfficeSummary().Launcher,
                    ConnectionString = string.Empty,
                };

                // The standalone database is prepared only when the office provider is standalone
                // and the variability model enables the standalone variant. Otherwise
                // ConnectionString stays empty.
                bool isStandAloneSystem = this.VariabilityModel.GetVariant("FSVM.StandaloneOfficeSystem") == "FSVM.StandaloneOfficeSystem.Available";

                // For StandAlone connection update parameters
                if ((officeParams.Provider == OfficeId.StandAlone) && isStandAloneSystem)
                {
                    try
                    {
                        // Update StandAlone DB
                        var commonApplicationDataPath = ConfigurationManager.AppSettings["CommonApplicationData"];
                        // Verification is skipped only when the setting parses as true; a missing
                        // or unparsable value keeps migration enabled.
                        var isMigrationSkipped = bool.TryParse(ConfigurationManager.AppSettings["DisableDatabaseVerification"], out var isFlagDisabled) && isFlagDisabled;
                        var logPath = ConfigurationManager.AppSettings["LogLocation"];

                        var configuration = new StandaloneDatabaseConfiguration(
                            GetStandaloneDbPath(commonApplicationDataPath, CurrentStandAloneDb),
                            new MigrationOptions(!isMigrationSkipped, logPath));

                        // The connection string comes from the database initialization, and its
                        // value is what the debug line below logs as the file path.
                        officeParams.ConnectionString = dbInitialization.InitializeStandaloneDatabase(configuration, officeConfiguration);
                        Logging.Debug($"[{ComponentName}] Standalone DB file path: " + officeParams.ConnectionString);
                    }
                    catch (Exception ex)
                    {
                        // Every failure is wrapped with a string key rather than text, so the
                        // caller can localize it. Disk-full conditions get their own key.
                        throw new OfficeInitializationException(IsDiskFull(ex) ? "String.PhoenixBootstrapper.DiskFull" : "String.PhoenixBootstrapper.GeneralError", ex);
                    }
                }

                Logging.Debug($"[{ComponentName}] Office Module ID: {officeParams.ModuleId}");

                Logging.Info($"[{ComponentName}] connecting office...");

                // Perform the office connection
                this.ConnectionKey = this.OfficeSystemManager.Connect(officeParams);
                // Only a successful connection is handed to the adapter. A failed connection still
                // leaves ConnectionKey set, so the logging below and Dispose both see it.
                if (this.ConnectionKey.ConnectionStatus == OfficeConnectionStatus.Connected)
                {
                    Logging.Info($"[{ComponentName}] connection to office successful");
                    // The adapter receives a delegate rather than the key itself, so it always
                    // reads the current key, which becomes null after a disconnect.
                    this.officeToRemAdapter.ConnectWithOfficeSystem(() => this.ConnectionKey);
                }
                else
                {
                    Logging.Error($"[{ComponentName}] connection to office failed");
                }

                Logging.Info($"[{ComponentName}] connection " + this.ConnectionKey.ConnectionData);

                // The condition captures the provider chosen here, so its answer stays fixed for
                // this run.
                this.ConditionCatalog.RegisterCondition("IsStandalone", o => officeParams.Provider == OfficeId.StandAlone);
            }

            Logging.Info(
                $"[{ComponentName}] " 
                + (this.ConnectionKey.ConnectionStatus == OfficeConnectionStatus.Connected ? "Office CONNECTED" : "Office NOT CONNECTED"));
        }

        /// <summary>
        /// Resets the office disconnected event to the non-signaled state.
        /// </summary>
        public void ResetEvents()
        {
            // This must be called before a connect whose disconnect Dispose should wait for. The
            // handle starts signaled, so without a reset Dispose would return immediately.
            this.officeDisconnectEvent.Reset();
        }

        /// <summary>
        /// Handles the officeDisconnected event.
        /// Sets the waithandle officeDisconnectEvent and clears the connection key.
        /// </summary>
        /// <param name="officeDisconnectEventData">OfficeDisconnectedEvent data.</param>
        private void OfficeDisconnectedEventHandler(OfficeDisconnectedEvent officeDisconnectEventData)
        {
            // Check that the calling/raising office connection is the same as the office connection we are tracking.
            if (officeDisconnectEventData.Connection != this.ConnectionKey)
            {
                // Events for other connections are ignored, so they neither release the shutdown
                // wait nor clear the tracked key.
                return;
            }

            // Signal the OfficeDisconnectdEvent to the HostShutDown
            this.officeDisconnectEvent.Set();

            Logging.Info($"[{ComponentName}] Office DISCONNECTED");
            // The key is cleared after signaling, which leaves Dispose nothing to disconnect.
            this.ConnectionKey = null;
        }

        /// <summary>
        /// Updating based on the NoahDisconnectRequestEvent
        /// </summary>
        /// <param name="noahDisconnectRequestEventData">Data associated with the NOAH disconnect request</param>
        private void NoahDisconnectRequestEventHandler(NoahDisconnectRequestEvent noahDisconnectRequestEventData)
        {
            // Only requests for the tracked connection are cached; the latest matching request
            // replaces any earlier one.
            if (noahDisconnectRequestEventData.ConnectionKey != this.ConnectionKey)
            {
                return;
            }

            this.CachedNoahDisconnectRequestEvent = noahDisconnectRequestEventData;
        }

        /// <summary>
        /// Gets the module identifier from the <see cref="OfficeConfiguration"/> document.
        /// </summary>
        /// <param name="officeConfig">Element of the resource file where configuration details are stored.</param>
        /// <returns>The module id.</returns>
        private static int GetModuleId(XElement officeConfig)
        {
            int manufactureId = int.Parse(officeConfig.Element("NoahManufactureId").Value, CultureInfo.InvariantCulture);
            int submoduleId = int.Parse(officeConfig.Element("NoahSubModuleId").Value, CultureInfo.InvariantCulture);

            // The manufacturer ID goes in the upper 16 bits and the sub-module ID in the lower 16.
            // For example, 3 and 5 give (3 << 16) | 5 = 196613. The sub-module must fit in 16
            // bits, or it overlaps the manufacturer part.
            return (manufactureId << 16) | submoduleId;
        }

        private static bool IsDiskFull(Exception ex)
        {
            if (ex is DbMigrationException dbMigrationException)
            {
                // A migration failure counts as disk-full only when it reports a data persistence
                // error; its HResult is not checked.
                return dbMigrationException.MigrationError == DbMigrationError.DataPersistence;
            }

            // HRESULT values for ERROR_DISK_FULL and ERROR_HANDLE_DISK_FULL, declared in WinError.h
            return ex.HResult == unchecked((int)0x80070070) || ex.HResult == unchecked((int)0x80070027);
        }

        private static string GetStandaloneDbPath(string commonApplicationDataPath, string databaseFileName)
        {
            Assembly calledAssembly = typeof(PhoenixBootstrapper).Assembly;
            if (!string.IsNullOrEmpty(commonApplicationDataPath))
            {
                // A configured common data path places the file in its "Databases" subfolder.
                // Otherwise the file sits beside the bootstrapper assembly.
                return Path.Combine(commonApplicationDataPath, "Databases", databaseFileName);
            }

            return Path.Combine(Path.GetDirectoryName(calledAssembly.Location) ?? ".\\", databaseFileName);
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        public void Dispose()
        {
            // A repeated Dispose call does nothing, so the disconnect and wait run at most once.
            if (this.disposed)
            {
                return;
            }

            // Disconnect the office.
            if (this.OfficeSystemManager != null)
            {
                if (this.ConnectionKey != null)
                {
                    Logging.Info($"[{ComponentName}] disconnecting from the office...");
                    this.OfficeSystemManager.Disconnect(this.ConnectionKey);

                    // Wait up to 60 seconds for the OfficeDisconnected event
                    // 60 seconds is the value set by Noah. Noah kills MEDIS if it does not reply within 60 seconds.
                    if (!officeDisconnectEvent.WaitOne(60000))
                    {
                        // Log an error but go on, because the officeHost will be closing anyway
                        Logging.Error("officeSystem.Disconnect timeout");
                    }

                    // The handler is unsubscribed only after the wait, because the handler is what
                    // ends it.
                    EventAggregator.Unsubscribe<OfficeDisconnectedEvent>(OfficeDisconnectedEventHandler);

                    ConnectionKey = null;

                    // The handle is disposed only on this path; when no key was held it is left as
                    // is.
                    officeDisconnectEvent.Dispose();
                    officeDisconnectEvent = null;
                    Logging.Info($"[{ComponentName}] office disconnected...");
                }

                // Clearing the manager keeps a later code path from reaching a disconnected office
                // system.
                OfficeSystemManager = null;
            }

            this.disposed = true;
        }
    }
}
