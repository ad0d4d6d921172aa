/*
 * Drives a dialog that migrates client data from the current fitting connection into a chosen
 * file. Configure stores the mode, clients and file name and must precede Initialize, which opens
 * a connection to the file, opens a migrator on it and starts the migration for all or the
 * selected clients. Migration events then update progress, gather error details and refresh the
 * three commands, whose availability depends on migrationFinished and
 * isWaitingForOfficeToDisconnect. Closing first requests that the file connection close. The
 * migrator is closed and the dialog result set only when OfficeDisconnectedEvent arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// ExportClientsViewModel
    /// </summary>
    [Export(typeof(ExportClientsViewModel))]
    public class ExportClientsViewModel : PhoenixViewModelBase, ILoggable
    {
        /// <summary>
        /// Dependencies are wrapped in Lazy and resolved on first use through Value.
        /// </summary>
        private readonly Lazy<IOfficeDataMigratorManager> officeDataMigrator;
        private readonly Lazy<IOfficeSystemManager> officeSystemManager;
        private readonly Lazy<IOfficeLoggingDataManager> officeLoggingDataManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IExportClientSupport> exportClientSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;

        /// <summary>
        /// Guards the appends to migrationErrors made in CollectErrors.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Starts true, so before MigrationStartedEvent arrives Ok is shown and Discontinue hidden;
        /// only OnMigrationStarted sets it false, and an abort or finish sets it true again.
        /// </summary>
        private bool migrationFinished = true;
        /// <summary>
        /// Accumulates error details from every migration event for the dialog's lifetime; it is
        /// never cleared.
        /// </summary>
        private readonly List<OfficeMigratorErrorDetails> migrationErrors = new List<OfficeMigratorErrorDetails>();
        private ExportClientsMode exportMode;
        /// <summary>
        /// Handle of the opened migrator; null when opening failed, which makes Initialize show the
        /// error dialog and skip the migration.
        /// </summary>
        private OfficeMigratorId token;
        private IEnumerable<OfficeClientId> clientsToExport;
        private string file;
        /// <summary>
        /// Connection to the export file; null when opening failed, in which case closing skips the
        /// disconnect wait and closes the dialog directly.
        /// </summary>
        private OfficeConnectionKey fileConnectionKey;
        /// <summary>
        /// True between requesting the file connection close and receiving OfficeDisconnectedEvent;
        /// it disables Ok and the close command and makes further close requests return early.
        /// </summary>
        private bool isWaitingForOfficeToDisconnect;
        /// <summary>
        /// Every command whose state must be refreshed, including the close command that is not
        /// placed in Commands.
        /// </summary>
        private readonly List<IUICommand> allCommands = new List<IUICommand>();

        private readonly Lazy<ILogging<ExportClientsViewModel>> logging;

        /// <summary>
        /// Gets the logging facility that is used to log data.
        /// </summary>
        /// <value>
        /// The logging service.
        /// </value>
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportClientsViewModel"/> class.
        /// </summary>
        /// <param name="officeDataMigrator"></param>
        /// <param name="officeSystemManager"></param>
        /// <param name="officeLoggingDataManager"></param>
        /// <param name="confirmationService"></param>
        /// <param name="viewModelSupport"></param>
        /// <param name="exportClientSupport"></param>
        /// <param name="fittingSupport"></param>
        [ImportingConstructor]
        public ExportClientsViewModel(
            Lazy<IOfficeDataMigratorManager> officeDataMigrator,
            Lazy<IOfficeSystemManager> officeSystemManager,
            Lazy<IOfficeLoggingDataManager> officeLoggingDataManager,
            Lazy<IConfirmationService> confirmationService,
            IViewModelSupport viewModelSupport,
            Lazy<IExportClientSupport> exportClientSupport,
            Lazy<IFittingSupport> fittingSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<ExportClientsViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;
            this.officeDataMigrator = officeDataMigrator;
            this.officeSystemManager = officeSystemManager;
            this.officeLoggingDataManager = officeLoggingDataManager;
            this.confirmationService = confirmationService;
            this.exportClientSupport = exportClientSupport;
            this.fittingSupport = fittingSupport;
        }

        /// <summary>
        /// Configure ViewModel with selected mode, clients and file
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="selectedClients"></param>
        /// <param name="selectedFileName"></param>
        public void Configure(ExportClientsMode mode, IEnumerable<OfficeClientId> selectedClients, string selectedFileName)
        {
            // Stored as given; ExportSelected mode later calls ToArray on it, so it must be
            // non-null for that mode.
            clientsToExport = selectedClients;
            exportMode = mode;
            file = selectedFileName;

            SetTitle(mode);
        }

        /// <summary>
        /// Gets progress
        /// </summary>
        public double Progress
        {
            get => GetBackingValue<double>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets progress status
        /// </summary>
        public string MigrationProgressStatus
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets status of migration (done/discontinued)
        /// </summary>
        public string MigrationFinishedStatus
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets the close dialog command.
        /// </summary>
        /// <value>
        /// The close dialog command.
        /// </value>
        public System.Windows.Input.ICommand CloseDialogCommand
        {
            get => GetBackingValue<System.Windows.Input.ICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Initialize and open Office
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Leaves token null if either the file connection or the migrator could not be opened.
            OpenMigratorForExport();

            if (token == null)
            {
                ShowErrorConfirmation();
                return;
            }

            switch (exportMode)
            {
                case ExportClientsMode.All:
                    officeDataMigrator.Value.StartMigration(token);
                    break;
                case ExportClientsMode.ExportSelected:
                    // Any other mode value starts nothing, leaving the dialog idle with Ok
                    // available.
                    officeDataMigrator.Value.StartMigration(token, clientsToExport.ToArray());
                    break;
            }
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Discontinue is visible only while a migration runs and is always executable; it asks
            // the migrator to abort, and aborting does not close the dialog.
            Commands.Add(new UICommand(ExecuteCancel, () => true, IsCancelAvailable)
            {
                Id = "Discontinue",
                LabelKey = "String.Common.Command.Cancel.Label"
            });

            // Ok is visible whenever no migration is running and is disabled while the file
            // connection is closing.
            Commands.Add(new UICommand(ExecuteOk, CanExecuteOk, IsOkAvailable)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label",
            });

            // Kept out of Commands and exposed as CloseDialogCommand; it can run only when no
            // migration is running and no disconnect is pending.
            var cancelDiscardUiCommand = new UICommand(DisconnectOfficeAndClose, CanExecuteClose)
            {
                Id = "Cancel",
            };

            CloseDialogCommand = cancelDiscardUiCommand;
            // Copied after base.AddCommands, so any commands the base class added are refreshed as
            // well.
            allCommands.AddRange(Commands);
            allCommands.Add(cancelDiscardUiCommand);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<MigrationProgressEvent>(OnMigrationProgress, EventThread.UIThreadOrPublisher);
            SubscribeToEvent<MigrationAbortedEvent>(OnMigrationAborted, EventThread.UIThreadOrPublisher);
            SubscribeToEvent<MigrationStartedEvent>(OnMigrationStarted, EventThread.UIThreadOrPublisher);
            SubscribeToEvent<MigrationFinishedEvent>(OnMigrationFinished, EventThread.UIThreadOrPublisher);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<MigrationProgressEvent>(OnMigrationProgress);
            UnsubscribeFromEvent<MigrationAbortedEvent>(OnMigrationAborted);
            UnsubscribeFromEvent<MigrationStartedEvent>(OnMigrationStarted);
            UnsubscribeFromEvent<MigrationFinishedEvent>(OnMigrationFinished);
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Recomputes the title for the current mode so that it follows the new language.
            SetTitle(exportMode);
        }

        private void OnMigrationFinished(MigrationFinishedEvent e)
        {
            // Unlike an abort, a finished migration moves straight on to closing, after any errors
            // are logged and shown.
            migrationFinished = true;
            CollectErrors(e.MigrationInfo);
            HandleErrors();
            DisconnectOfficeAndClose();
            RefreshCommandsState();
        }

        private void OnOfficeDisconnected(OfficeDisconnectedEvent e)
        {
            // One-shot handler: it unsubscribes itself, so it runs once for each close request.
            isWaitingForOfficeToDisconnect = false;
            UnsubscribeFromEvent<OfficeDisconnectedEvent>(OnOfficeDisconnected);
            if (token != null)
            {
                officeDataMigrator.Value.CloseOfficeMigrator(token);
            }
            // Any status other than Disconnected shows the error dialog, but the dialog is still
            // closed afterwards.
            if (e.Connection.ConnectionStatus != OfficeConnectionStatus.Disconnected)
            {
                ShowErrorConfirmation();
            }
            Close();
        }

        private void OnMigrationStarted(MigrationStartedEvent e)
        {
            // Marks the migration as running, which hides Ok, shows Discontinue and disables the
            // close command once refreshed.
            migrationFinished = false;
            CollectErrors(e.MigrationInfo);
            RefreshCommandsState();
        }

        private void OnMigrationAborted(MigrationAbortedEvent e)
        {
            migrationFinished = true;
            // The dialog stays open after an abort; the user leaves through Ok, which closes the
            // file connection.
            MigrationFinishedStatus = GetLocalizedString("String.ExportClients.ExportClientsDiscontinued");
            CollectErrors(e.MigrationInfo);
            HandleErrors();
            RefreshCommandsState();
        }

        private void OnMigrationProgress(MigrationProgressEvent e)
        {
            // Each progress report that names a source client adds one activity log entry for that
            // client.
            AddActivityLog(e.MigrationInfo);
            CollectErrors(e.MigrationInfo);
            Update(e.MigrationInfo);
            RefreshCommandsState();
        }

        private void RefreshCommandsState()
        {
            // Called after each state change so that all commands, including the close command,
            // re-evaluate their availability.
            allCommands.ForEach(c => c.Refresh());
        }

        private void Update(OfficeMigratorInfo info)
        {
            if (info != null)
            {
                // PercentMigrated is used as-is; null info resets progress to 0 and clears the
                // status text.
                Progress = info.PercentMigrated;
                UpdateStatus(info);
            }
            else
            {
                Progress = 0;
                MigrationProgressStatus = null;
            }
        }

        private void UpdateStatus(OfficeMigratorInfo info)
        {
            var resource = GetLocalizedString("String.ExportClients.Status.Format(ClientsMigrated.Total)");
            // {0} receives the clients migrated successfully and {1} the total to migrate, for
            // example 3 and 10 after three of ten clients.
            MigrationProgressStatus = string.Format(System.Globalization.CultureInfo.InvariantCulture, resource, info.ClientsSuccessfullyMigrated, info.ClientsTotalToMigrate);
        }

        private void SetTitle(ExportClientsMode mode)
        {
            this.Title = this.exportClientSupport.Value.ExportClientsTitle(mode);
        }

        private void OpenMigratorForExport()
        {
            // A blank name is only logged; the open is still attempted.
            if (string.IsNullOrWhiteSpace(file))
            {
                this.Log().Warn("Export client data: file name is null");
            }
            fileConnectionKey = OfficeConnectionHelper.OpenNoahConnection(officeSystemManager.Value, file, false, fittingSupport.Value.Connection);

            if (fileConnectionKey == null)
            {
                this.Log().Error("Export clients dialog error. Invalid connection key retrieved from OfficeSystemManager for file: " + file);
                return;
            }
            // The migrator is opened on both the fitting connection and the file connection just
            // opened.
            token = officeDataMigrator.Value.OpenOfficeMigrator(fittingSupport.Value.Connection, fileConnectionKey);
            if (token == null)
            {
                this.Log().Error("Export clients dialog error. Invalid token returned from OfficeDataMigrator");
            }
        }

        private bool IsOkAvailable()
        {
            return migrationFinished;
        }

        private bool CanExecuteOk()
        {
            return !isWaitingForOfficeToDisconnect;
        }

        private void ExecuteOk()
        {
            DisconnectOfficeAndClose();
        }

        private bool IsCancelAvailable()
        {
            return !migrationFinished;
        }

        private void ExecuteCancel()
        {
            // This only requests the abort; the state change arrives through
            // MigrationAbortedEvent.
            officeDataMigrator.Value.AbortMigration(token);
        }

        private void DisconnectOfficeAndClose()
        {
            // Repeated requests while a disconnect is pending are ignored, so the connection is
            // closed only once.
            if (isWaitingForOfficeToDisconnect)
            {
                return;
            }

            if (fileConnectionKey != null)
            {
                isWaitingForOfficeToDisconnect = true;
                // Subscribing before CloseConnection ensures that a disconnect event published
                // during that call is still handled.
                SubscribeToEvent<OfficeDisconnectedEvent>(OnOfficeDisconnected, EventThread.UIThreadOrPublisher);
                this.Log().Info("ExportClients dialog is waiting for OfficeDisconnectedEvent.");
                OfficeConnectionHelper.CloseConnection(officeSystemManager.Value, fileConnectionKey);
            }
            else
            {
                // Without a file connection nothing needs disconnecting, so the dialog closes at
                // once.
                Close();
            }
        }

        private void Close()
        {
            // Every close path reports true, including paths that follow errors.
            DialogResult = true;
        }

        private bool CanExecuteClose()
        {
            return migrationFinished && !isWaitingForOfficeToDisconnect;
        }

        private void CollectErrors(OfficeMigratorInfo info)
        {
            if (info == null)
            {
                return;
            }

            // Only non-empty error arrays are added; duplicates across events are not filtered.
            if (info.OfficeMigratorReport != null && info.OfficeMigratorReport.ErrorDetails != null && info.OfficeMigratorReport.ErrorDetails.Length > 0)
            {
                lock (lockObj)
                {
                    migrationErrors.AddRange(info.OfficeMigratorReport.ErrorDetails);
                }
            }
        }

        private void HandleErrors()
        {
            if (migrationErrors.Count > 0)
            {
                LogErrors(migrationErrors);
                ShowErrorConfirmation();
            }
        }
        
        private void ShowErrorConfirmation()
        {
            // Offers a single Ok choice whose action does nothing, with fixed title and message
            // keys and error severity.
            confirmationService.Value.RequestConfirmation(new Dictionary<string, Action> { { "Ok", () => {} } }, "String.ExportClients.ErrorDialog.Title", "String.ExportClients.ErrorDialog.Message", Severity.Error, true, false);
        }

        private void LogErrors(IEnumerable<OfficeMigratorErrorDetails> errors)
        {
            var message = new StringBuilder();
            message.Append("Error(s) occured during export client data." + Environment.NewLine);

            foreach (var error in errors)
            {
                // Errors tied to a session also log the client and session ids; other errors log
                // only the type and message.
                if (error.SessionId != null)
                {
                    message.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ClientId = {0} | SessionId = {1} | ErrorType = {2} | ErrorMessage = {3}",
                        error.SessionId.ClientId,
                        error.SessionId.Id,
                        error.ErrorType,
                        error.ErrorMessage) + Environment.NewLine);
                }
                else
                {
                    message.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ErrorType = {0} | ErrorMessage = {1}",
                        error.ErrorType,
                        error.ErrorMessage) + Environment.NewLine);
                }
            }

            // All collected errors go out as one log entry, with one line for each error.
            this.Log().Error(message.ToString());
        }

        private void AddActivityLog(OfficeMigratorInfo info)
        {
            if (info == null)
            {
                return;
            }

            if (info.OfficeMigratorReport != null && info.OfficeMigratorReport.SourceClientId != null)
            {
                officeLoggingDataManager.Value.AddHipaaActivityLog(info.OfficeMigratorReport.SourceClientId, OfficeHipaaActivityType.FittingExport);
            }
        }
    }
}
