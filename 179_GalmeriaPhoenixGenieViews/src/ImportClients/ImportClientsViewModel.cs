using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ImportClients
{
    /// <summary>
    /// Nothing in this class clears migrationErrors or migratedClients, so both hold entries from
    /// every migration run in the life of one instance.
    /// </summary>
    [Export(typeof(ImportClientsViewModel), IsSingleton=false)]
    public class ImportClientsViewModel : PhoenixViewModelBase, ILoggable
    {
        #region Fields

        /// <summary>
        /// These services are resolved only on the first .Value access, so a dialog that never
        /// imports never creates the migrator or logging managers.
        /// </summary>
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IOfficeSystemManager> officeSystemManager;
        private readonly Lazy<IOfficeDataMigratorManager> officeDataMigrator;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IOfficeLoggingDataManager> officeLoggingDataManager;
        private readonly Lazy<IImportClientsSupport> importClientsSupport;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        /// <summary>
        /// Runs the calls whose results are awaited: opening the connection in OpenMigration and
        /// loading the repository summary in LoadAvailableClients.
        /// </summary>
        private readonly ITaskService taskService;
        /// <summary>
        /// Holds every command that RefreshCommandsState refreshes: the Commands entries plus
        /// OpenFileCommand and CloseCommand. SelectDeselectAllCommand is not added to it.
        /// </summary>
        private readonly List<IUICommand> allCommands = new List<IUICommand>();

        /// <summary>
        /// Null until OpenMigration runs. Incoming summaries and disconnect events are compared
        /// with this key so that only those for the opened file are handled.
        /// </summary>
        private OfficeConnectionKey nhaConnectionKey;
        /// <summary>
        /// OpenOfficeMigrator returns null on failure, and RequestCloseMigration then skips closing
        /// the migrator.
        /// </summary>
        private OfficeMigratorId migrationId;
        /// <summary>
        /// Page size passed to each RequestSomeClients call.
        /// </summary>
        private const int ClientsBatchCount = 100;
        /// <summary>
        /// Running count of raw summaries received for the current file. It is reset in
        /// LoadAvailableClients and used as the start offset of the next page.
        /// </summary>
        private int numberOfClientsReceived;
        /// <summary>
        /// Total clients the opened file reports. OnClientSummaryReadyEvent compares it with
        /// numberOfClientsReceived to know when paging is done.
        /// </summary>
        private int numberOfClientsInRepository;
        /// <summary>
        /// Taken only in CollectErrors, around the add to migrationErrors and the marking of the
        /// matching row.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Holds only reports with at least one error detail. Reports with a null SourceClientId
        /// are file-wide errors, and the others belong to one source client.
        /// </summary>
        private readonly List<OfficeMigratorReport> migrationErrors = new List<OfficeMigratorReport>();
        /// <summary>
        /// Destination client ids gathered from progress events. NotifyMigrationFinished publishes
        /// them when the dialog closes.
        /// </summary>
        private readonly List<OfficeClientId> migratedClients = new List<OfficeClientId>();
        /// <summary>
        /// Cached results of the last RefreshCommandsState pass, read by the CanExecute methods so
        /// they need not walk the client list.
        /// </summary>
        private bool anyClientsSelectedForImport;
        private bool canExecuteSelectAll;
        private bool canExecuteDeselectAll;
        private bool canExecuteDeselectDuplicates;
        /// <summary>
        /// Becomes true as soon as any loaded summary matches an existing client. Only
        /// ClearAvailableClients resets it, so it survives across pages of one file.
        /// </summary>
        private bool duplicatesDetected;
        /// <summary>
        /// True from the moment RequestCloseMigration closes the connection until the matching
        /// OfficeDisconnectedEvent arrives. It disables opening files and every closing command in
        /// the meantime.
        /// </summary>
        private bool isWaitingForOfficeToDisconnect;
        /// <summary>
        /// Clients of the current fitting connection, loaded once in Initialize. Each imported
        /// summary is checked against them by first name, last name and birth date.
        /// </summary>
        private IEnumerable<OfficeClientSummary> existingClients;
        /// <summary>
        /// Set during bulk selection changes so that each row's ChosenStateChanged does not trigger
        /// a full refresh. The bulk method then calls RefreshCommandsState once after clearing it.
        /// </summary>
        private bool suppressRefreshCommandsState = false;
        /// <summary>
        /// Created by ExecuteImport and disposed when the migration aborts or finishes. It stays
        /// null when no logger was supplied.
        /// </summary>
        private IPerformanceSensor importClientsUiSensor;

        #endregion


        #region Constructor & Initialization

        /// <summary>
        /// Only stores the services; no office call happens here. Logging is optional and may be
        /// null, which is why every use of it is null-conditional.
        /// </summary>
        [ImportingConstructor]
        public ImportClientsViewModel(

            Lazy<IFittingSupport> fittingSupport,
            Lazy<IOfficeSystemManager> officeSystemManager,
            Lazy<IOfficeDataMigratorManager> officeDataMigrator,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IOfficeLoggingDataManager> officeLoggingDataManager,            
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            IViewModelSupport viewModelSupport,
            Lazy<IImportClientsSupport> importClientsSupport,
            ITaskService taskService,

            [Instance(IsOptional = true)] Lazy<ILogging<ImportClientsViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;
            this.fittingSupport = fittingSupport;
            this.officeSystemManager = officeSystemManager;
            this.officeDataMigrator = officeDataMigrator;
            this.officeClientManager = officeClientManager;
            this.officeLoggingDataManager = officeLoggingDataManager;
            this.importClientsSupport = importClientsSupport;
            this.displayDateTimeProvider = displayDateTimeProvider;
            this.taskService = taskService;

            // The source exists before Initialize, so Items and SelectedItem can be bound at once.
            AvailableClients = new ImportClientSource();
            CanSelectClients = true;
        }

        /// <summary>
        /// A path given here, before Initialize, makes Initialize open that file directly instead
        /// of showing the open-file dialog.
        /// </summary>
        public void Configure(string selectedFileName)
        {
            FilePath = selectedFileName;
        }

        #endregion


        #region Public Properties

        /// <summary>
        /// The dialog's state. Every CanExecute and availability method reads it, and only this
        /// class can change it.
        /// </summary>
        public ImportStatus Status
        {
            get { return GetBackingValue<ImportStatus>(); }
            private set { SetBackingValue(value); }
        }

        public UICommand OpenFileCommand
        {
            get { return GetBackingValue<UICommand>(); }
            set { SetBackingValue(value); }
        }

        public string FilePath
        {
            get { return GetBackingValue<string>(); }
            private set { SetBackingValue(value); }
        }

        public UICommand CloseCommand
        {
            get { return GetBackingValue<UICommand>(); }
            set { SetBackingValue(value); }
        }

        public IUICommand SelectDeselectAllCommand
        {
            get { return GetBackingValue<UICommand>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// RefreshCommandsState sets this to true when no row is unchosen, which includes an empty
        /// list. ExecuteSelectDeselectAll reads the current value to decide whether to choose or
        /// unchoose all rows.
        /// </summary>
        public bool AllClientsSelected
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public ImportClientSource AvailableClients
        {
            get { return GetBackingValue<ImportClientSource>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Reads AvailableClients on each access, so it follows the source if the property is
        /// replaced.
        /// </summary>
        public UICollection<object> Items { get { return AvailableClients.Items; }}

        /// <summary>
        /// Any non-null value shows the status, including an empty string, and null hides it.
        /// </summary>
        public string ErrorStatus
        {
            get { return GetBackingValue<string>(); }
            set
            {
                SetBackingValue(value);
                ErrorStatusIsVisible = value != null;
            }
        }

        public bool ErrorStatusIsVisible
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public Severity ErrorStatusSeverity
        {
            get { return GetBackingValue<Severity>(); }
            set { SetBackingValue(value); }
        }

        public Severity ErrorInlineStatusSeverity
        {
            get { return GetBackingValue<Severity>(); }
            set { SetBackingValue(value); }
        }

        public string CurrentClientMigrationStatus
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        [ZENTATRAObsolete]
        public string FinishedStatus
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        [ZENTATRAObsolete]
        public Severity FinishedStatusSeverity
        {
            get { return GetBackingValue<Severity>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// ProgressText uses the current culture's default double format, so a value of 42.5
        /// becomes "42.5%" in a culture with a dot as decimal separator.
        /// </summary>
        public double Progress
        {
            get { return GetBackingValue<double>(); }
            set
            {
                SetBackingValue(value);
                ProgressText = value.ToString() + "%";
            }
        }

        public string ProgressText
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        [ZENTATRAObsolete]
        public Severity ProgressSeverity
        {
            get { return GetBackingValue<Severity>(); }
            set { SetBackingValue(value); }
        }

        public Severity ProgressBarSeverity
        {
            get { return GetBackingValue<Severity>(); }
            set { SetBackingValue(value); }
        }
        public string ProgressStatus
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public bool ShowErrorDetails
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public string ErrorDetails
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public bool CanSelectClients
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public Object SelectedItem
        {
            get { return AvailableClients.SelectedItem; }
            set { AvailableClients.SelectedItem = value; }
        }

        #endregion


        #region Common Dialog Functions

        #region Private Dialog Properties

        /// <summary>
        /// True only in the resting states where nothing is being loaded, migrated or closed. The
        /// legacy close, cancel and Ok rules use it.
        /// </summary>
        private bool IsOkToClose
        {
            get
            {
                return Status == ImportStatus.ReadyToImport ||
                       Status == ImportStatus.Finished ||
                       Status == ImportStatus.Aborted;   //// Wait for user to hit Ok
            }
        }

        /// <summary>
        /// True once an import has been requested, including both end states. Under the legacy
        /// rules, import and selection commands therefore stay hidden after the first import, even
        /// after it ends.
        /// </summary>
        private bool IsImportTriggered
        {
            get { return Status == ImportStatus.Requested ||
                         Status == ImportStatus.InProgress ||
                         Status == ImportStatus.AbortRequested ||
                         Status == ImportStatus.Finished ||
                         Status == ImportStatus.Aborted; }
        }

        /// <summary>
        /// A key that exists but never reached the Opened status counts as not open. Close and file
        /// switching then skip the disconnect wait.
        /// </summary>
        private bool IsConnectionOpened { get { return nhaConnectionKey != null && nhaConnectionKey.ConnectionStatus == OfficeConnectionStatus.Opened; } }

        #endregion Private Dialog Properties

        #region Base Implementation

        /// <summary>
        /// Callers cannot await this async void method. Existing clients are loaded synchronously
        /// first so the duplicate check has data when the first page arrives. If the user then
        /// cancels the open-file dialog, the status stays ReadyToImport.
        /// </summary>
        public override async void Initialize()
        {
            base.Initialize();
            LoadExistingClients();
            Status = ImportStatus.ReadyToImport;

            // An empty or whitespace path means Configure supplied no usable file, so the user is
            // asked for one.
            if (string.IsNullOrWhiteSpace(FilePath))
            {
                await ExecuteOpenFile();
            }
            else
            {
                await OpenFile();
            }
        }

        /// <summary>
        /// The feature toggle builds one of two command sets. In both, allCommands is filled only
        /// after Commands is complete, so RefreshCommandsState reaches each command built here
        /// except SelectDeselectAllCommand.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            if (IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
            {
                // The lambda wraps the async method so the command gets a plain action. The
                // returned task is not observed by the command.
                OpenFileCommand = new UICommand(async () => await ExecuteOpenFile(), CanExecuteOpenFile)
                {
                    Id = "OpenFile",
                    LabelKey = "String.ImportClients.Command.OpenFile.Label"
                };

                CloseCommand = new UICommand(ExecuteClose, CanExecuteClose)
                {
                    Id = "Close"
                };

                SelectDeselectAllCommand = new UICommand(ExecuteSelectDeselectAll, CanExecuteSelectDeselectAll)
                {
                    Id = "SelectDeselectAll"
                };

                // Takes the same handlers as the legacy DeselectDuplicates button but a different
                // id.
                Commands.Add(new UICommand(ExecuteDeselectDuplicates, CanExecuteDeselectDuplicates, IsDeselectDuplicatesAvailable)
                {
                    Id = "AdditionalLeftCommand",
                    LabelKey = "String.ImportClients.Command.DeselectDuplicates.Label",
                });

                Commands.Add(new UICommand(ExecuteImport, CanExecuteImport, IsImportAvailable)
                {
                    Id = "Import",
                    LabelKey = "String.ImportClients.Command.Import.Label",
                    IsPreferred = true,
                    Alignment = ButtonAlignment.Left,
                });

                // Cancel, Ok and Close all run ExecuteClose. They differ only in when they are
                // visible and enabled.
                Commands.Add(new UICommand(ExecuteClose, CanExecuteCancel, IsCancelAvailable)
                {
                    Id = "CancelDialog",
                    LabelKey = "String.Common.Command.Cancel.Label",
                });

                Commands.Add(new UICommand(ExecuteClose, CanExecuteOk, IsOkAvailable)
                {
                    Id = "Ok",
                    LabelKey = "String.Common.Command.Ok.Label",
                    IsPreferred = true,
                    Alignment = ButtonAlignment.Left,
                });

                // Stop reuses the legacy Discontinue handler, which requests the abort.
                Commands.Add(new UICommand(ExecuteDiscontinue, CanExecuteStop, IsStopAvailable)
                {
                    Id = "Stop",
                    LabelKey = "String.Common.Command.Stop.Label",
                });

                allCommands.AddRange(Commands);
                allCommands.Add(OpenFileCommand);
                allCommands.Add(CloseCommand);
            }
            else
            {
                OpenFileCommand = new UICommand(async () => await ExecuteOpenFile(), CanExecuteOpenFile)
                {
                    Id = "OpenFile",
                    LabelKey = "String.ImportClients.Command.OpenFile.Label"
                };

                CloseCommand = new UICommand(ExecuteClose, CanExecuteClose)
                {
                    Id = "Close"
                };

                // The legacy Cancel is enabled by CanExecuteClose, not by CanExecuteCancel.
                Commands.Add(new UICommand(ExecuteClose, CanExecuteClose, IsCancelAvailable)
                {
                    Id = "Cancel",
                    LabelKey = "String.Common.Command.Cancel.Label"
                });

                Commands.Add(new UICommand(ExecuteClose, CanExecuteOk, IsOkAvailable)
                {
                    Id = "Ok",
                    LabelKey = "String.Common.Command.Ok.Label"
                });

                Commands.Add(new UICommand(ExecuteImport, CanExecuteImport, IsImportAvailable)
                {
                    Id = "Import",
                    LabelKey = "String.ImportClients.Command.Import.Label"
                });

                // ShowDetails is always enabled while visible, and each press toggles the details
                // panel.
                Commands.Add(new UICommand(ExecuteShowDetails, () => true, IsShowDetailsAvailable)
                {
                    Id = "ShowDetails",
                    LabelKey = "String.ImportClients.Command.ShowDetails.Label"
                });

                Commands.Add(new UICommand(ExecuteClose, CanExecuteDone, IsDoneAvailable)
                {
                    Id = "Done",
                    LabelKey = "String.ImportClients.Command.Done.Label"
                });

                Commands.Add(new UICommand(ExecuteDiscontinue, CanExecuteDiscontinue, IsDiscontinueAvailable)
                {
                    Id = "Discontinue",
                    LabelKey = "String.ImportClients.Command.Discontinue.Label"
                });

                Commands.Add(new UICommand(ExecuteSelectAll, CanExecuteSelectAll, IsSelectAllAvailable)
                {
                    Id = "SelectAll",
                    LabelKey = "String.ImportClients.Command.SelectAll.Label",
                    Alignment = ButtonAlignment.Left,
                });

                Commands.Add(new UICommand(ExecuteDeselectAll, CanExecuteDeselectAll, IsDeselectAllAvailable)
                {
                    Id = "DeselectAll",
                    LabelKey = "String.ImportClients.Command.DeselectAll.Label",
                    Alignment = ButtonAlignment.Left,
                });

                Commands.Add(new UICommand(ExecuteDeselectDuplicates, CanExecuteDeselectDuplicates, IsDeselectDuplicatesAvailable)
                {
                    Id = "DeselectDuplicates",
                    LabelKey = "String.ImportClients.Command.DeselectDuplicates.Label",
                    Alignment = ButtonAlignment.Left,
                });

                allCommands.AddRange(Commands);
                allCommands.Add(OpenFileCommand);
                allCommands.Add(CloseCommand);
            }                        
        }

        /// <summary>
        /// Each handler subscribed here has a matching unsubscribe in UnsubscribeFromEvents. Keep
        /// the two lists in step.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<ClientSummaryReadyEvent>(OnClientSummaryReadyEvent);
            SubscribeToEvent<MigrationStartedEvent>(OnMigrationStarted);
            SubscribeToEvent<MigrationProgressEvent>(OnMigrationProgress);
            SubscribeToEvent<MigrationAbortedEvent>(OnMigrationAborted);
            SubscribeToEvent<MigrationFinishedEvent>(OnMigrationFinished);
            SubscribeToEvent<OfficeDisconnectedEvent>(OnOfficeDisconnected);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ClientSummaryReadyEvent>(OnClientSummaryReadyEvent);
            UnsubscribeFromEvent<MigrationStartedEvent>(OnMigrationStarted);
            UnsubscribeFromEvent<MigrationProgressEvent>(OnMigrationProgress);
            UnsubscribeFromEvent<MigrationAbortedEvent>(OnMigrationAborted);
            UnsubscribeFromEvent<MigrationFinishedEvent>(OnMigrationFinished);
            UnsubscribeFromEvent<OfficeDisconnectedEvent>(OnOfficeDisconnected);
        }

        /// <summary>
        /// Releases the client source after the base cleanup has run.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            AvailableClients.Uninitialize();
        }

        #endregion Base Implementation

        #endregion Common Dialog Functions

        #region Command Execution

        /// <summary>
        /// Opening another file is allowed only while nothing is loading, migrating or closing, and
        /// no disconnect is pending.
        /// </summary>
        private bool CanExecuteOpenFile()
        {
            return Status == ImportStatus.ReadyToImport && !isWaitingForOfficeToDisconnect;
        }

        /// <summary>
        /// Does nothing when the dialog returns an empty name, apart from the final refresh. If a
        /// connection is already open, the new file is not opened here. The status is set to
        /// OpeningFile, the old connection is closed, and OnOfficeDisconnected calls OpenFile once
        /// the disconnect arrives.
        /// </summary>
        private async Task ExecuteOpenFile()
        {
            var selectedFileName = importClientsSupport.Value.ShowOpenFileDialog();
            if (!string.IsNullOrWhiteSpace(selectedFileName))
            {
                // Status and FilePath must be set before the close request, because the disconnect
                // handler reads both.
                Status = ImportStatus.OpeningFile;
                FilePath = selectedFileName;

                if (IsConnectionOpened)
                {
                    RequestCloseMigration();
                }
                else
                {
                    await OpenFile();
                }
            }

            RefreshCommandsState();
        }

        /// <summary>
        /// Stop stays visible and enabled during AbortRequested as well as InProgress.
        /// </summary>
        private bool IsStopAvailable()
        {
            return Status == ImportStatus.InProgress ||
                   Status == ImportStatus.AbortRequested;
        }

        private bool CanExecuteStop()
        {
            return Status == ImportStatus.InProgress ||
                   Status == ImportStatus.AbortRequested;
        }

        /// <summary>
        /// Under the enhanced rules Cancel is hidden during OpeningFile, InProgress and Closing.
        /// Under the legacy rules it disappears once an import is triggered.
        /// </summary>
        private bool IsCancelAvailable()
        {
            if (IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
            {
                return Status == ImportStatus.LoadingClients ||
                       Status == ImportStatus.ReadyToImport ||
                       Status == ImportStatus.Requested ||
                       Status == ImportStatus.AbortRequested ||
                       Status == ImportStatus.Aborted ||
                       Status == ImportStatus.Finished;
            }

            return !IsImportTriggered;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the enhanced test reads ReadyToImport || (not
        /// Finished and not AbortRequested and not Aborted). ReadyToImport already meets the second
        /// part, so Cancel is enabled in every status but those three, as long as no disconnect is
        /// pending.
        /// </summary>
        private bool CanExecuteCancel()
        {
            if (IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
            {
                return (Status == ImportStatus.ReadyToImport ||
                        Status != ImportStatus.Finished &&
                        Status != ImportStatus.AbortRequested &&
                        Status != ImportStatus.Aborted) && !isWaitingForOfficeToDisconnect;
            }

            return IsOkToClose && !isWaitingForOfficeToDisconnect;
        }

        /// <summary>
        /// The enhanced rule lets Close run in any status but InProgress. The legacy rule allows
        /// only the resting states.
        /// </summary>
        private bool CanExecuteClose()
        {
            if (IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
            {
                return Status != ImportStatus.InProgress && !isWaitingForOfficeToDisconnect;
            }

            return IsOkToClose && !isWaitingForOfficeToDisconnect;
        }

        /// <summary>
        /// Status becomes Closing before the close request, so the OfficeDisconnectedEvent handled
        /// afterwards finds Closing and finishes the close. Without an open connection, no event is
        /// expected and the dialog closes at once.
        /// </summary>
        private void ExecuteClose()
        {
            Status = ImportStatus.Closing;

            if (IsConnectionOpened)
            {
                RequestCloseMigration();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// The enhanced Ok is shown while migrating but enabled only in the end states. The legacy
        /// Ok appears only after an abort.
        /// </summary>
        private bool IsOkAvailable()
        {

            if(IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
            {
                return Status == ImportStatus.InProgress ||
                       Status == ImportStatus.Aborted ||
                       Status == ImportStatus.Finished;
            }

            return Status == ImportStatus.Aborted;
        }

        private bool CanExecuteOk()
        {
            if(IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
            {
                return (Status == ImportStatus.Finished ||
                        Status == ImportStatus.Aborted) && !isWaitingForOfficeToDisconnect;
            }

            return !isWaitingForOfficeToDisconnect;
        }

        private bool IsImportAvailable()
        {
            return !IsImportTriggered;
        }

        /// <summary>
        /// Needs at least one chosen row as of the last RefreshCommandsState. An empty list or
        /// nothing chosen keeps Import disabled.
        /// </summary>
        private bool CanExecuteImport()
        {
            return Status == ImportStatus.ReadyToImport && anyClientsSelectedForImport;
        }

        /// <summary>
        /// Locks every row against choosing, then moves to Requested. The status stays there until
        /// MigrationStartedEvent sets InProgress. CanSelectClients is set back to true only by the
        /// abort and finish handlers.
        /// </summary>
        private void ExecuteImport()
        {
            importClientsUiSensor = logging?.Value.CreatePerformanceSensor("UI:Office:ImportClients", null);

            // Each item is cast to ClientData here and in every other pass over Items.
            AvailableClients.Items.ForEach(client => (client as ClientData).CanBeChosen = false);

            Status = ImportStatus.Requested;
            ProgressSeverity = Severity.Normal;
            ProgressBarSeverity = Severity.Normal;
            CanSelectClients = false;
            // Sends the ids of the chosen rows, in list order, under the migrator id opened for
            // this file.
            officeDataMigrator.Value.StartMigration(migrationId, AvailableClients.Items.Where(client => (client as ClientData).IsChosen)
                .Select(client => (client as ClientData).ClientId).ToArray());
        }

        /// <summary>
        /// Details can be shown only after the migration has ended and at least one error report
        /// was collected.
        /// </summary>
        private bool IsShowDetailsAvailable()
        {
            return (Status == ImportStatus.Aborted || Status == ImportStatus.Finished) && migrationErrors.Count > 0;
        }

        private void ExecuteShowDetails()
        {
            ShowErrorDetails = !ShowErrorDetails;
        }

        /// <summary>
        /// Done is shown from InProgress on but enabled only once the migration finishes and no
        /// disconnect is pending.
        /// </summary>
        private bool IsDoneAvailable()
        {
            return Status == ImportStatus.InProgress || Status == ImportStatus.Finished;
        }

        private bool CanExecuteDone()
        {
            return Status == ImportStatus.Finished && !isWaitingForOfficeToDisconnect;
        }

        /// <summary>
        /// Discontinue stays visible in the end states but can be pressed only while migrating.
        /// </summary>
        private bool IsDiscontinueAvailable()
        {
            return Status == ImportStatus.InProgress || Status == ImportStatus.Finished ||
                   Status == ImportStatus.AbortRequested || Status == ImportStatus.Aborted;
        }

        private bool CanExecuteDiscontinue()
        {
            return Status == ImportStatus.InProgress;
        }

        /// <summary>
        /// Status becomes AbortRequested at once. Aborted is set only when MigrationAbortedEvent
        /// arrives.
        /// </summary>
        private void ExecuteDiscontinue()
        {
            Status = ImportStatus.AbortRequested;
            officeDataMigrator.Value.AbortMigration(migrationId);
        }

        private bool IsSelectAllAvailable()
        {
            return !IsImportTriggered;
        }

        [ZENTATRAObsolete]
        private bool CanExecuteSelectAll()
        {
            return canExecuteSelectAll;
        }

        /// <summary>
        /// OnClientChosenStateChanged calls RefreshCommandsState, which returns at once while the
        /// flag is set. The loop therefore costs one refresh in total, not one per row.
        /// </summary>
        private void ExecuteSelectAll()
        {
            suppressRefreshCommandsState = true;
            AvailableClients.Items.ForEach(client => (client as ClientData).IsChosen = true);
            suppressRefreshCommandsState = false;
            RefreshCommandsState();
        }

        private bool CanExecuteSelectDeselectAll()
        {
            return !IsImportTriggered;
        }

        /// <summary>
        /// Reads AllClientsSelected as it stands when the command runs: true chooses every row,
        /// false unchooses every row.
        /// </summary>
        private void ExecuteSelectDeselectAll()
        {
            suppressRefreshCommandsState = true;

            if (AllClientsSelected)
                AvailableClients.Items.ForEach(client => (client as ClientData).IsChosen = true);
            else
                AvailableClients.Items.ForEach(client => (client as ClientData).IsChosen = false);

            suppressRefreshCommandsState = false;

            RefreshCommandsState();
        }

        [ZENTATRAObsolete]
        private bool IsDeselectAllAvailable()
        {
            return !IsImportTriggered;
        }

        [ZENTATRAObsolete]
        private bool CanExecuteDeselectAll()
        {
            return Status != ImportStatus.LoadingClients && canExecuteDeselectAll;
        }

        [ZENTATRAObsolete]
        private void ExecuteDeselectAll()
        {
            suppressRefreshCommandsState = true;
            AvailableClients.Items.ForEach(client => (client as ClientData).IsChosen = false);
            suppressRefreshCommandsState = false;
            RefreshCommandsState();
        }

        /// <summary>
        /// Hidden once an import is triggered or when the loaded file has no duplicates.
        /// </summary>
        private bool IsDeselectDuplicatesAvailable()
        {
            return !IsImportTriggered && duplicatesDetected;
        }

        /// <summary>
        /// Enabled only while at least one duplicate row is still chosen, as computed by
        /// RefreshCommandsState.
        /// </summary>
        private bool CanExecuteDeselectDuplicates()
        {
            return canExecuteDeselectDuplicates;
        }

        /// <summary>
        /// Only duplicate rows are unchosen. Other rows keep their choice.
        /// </summary>
        private void ExecuteDeselectDuplicates()
        {
            suppressRefreshCommandsState = true;
            AvailableClients.Items.Where(client => (client as ClientData).IsDuplicate).
                ForEach(client => (client as ClientData).IsChosen = false);
            suppressRefreshCommandsState = false;
            RefreshCommandsState();
        }

        #endregion


        #region Migration Event Handlers

        /// <summary>
        /// Handles one page of summaries. Pages that arrive outside LoadingClients are ignored, and
        /// summaries for other connections are filtered out. The Select is deferred, so rows are
        /// built, handlers attached and duplicatesDetected set only when AddRange enumerates the
        /// sequence, before duplicatesDetected is read below. Each further enumeration would build
        /// new ClientData objects.
        /// </summary>
        private void OnClientSummaryReadyEvent(ClientSummaryReadyEvent data)
        {
            if (Status == ImportStatus.LoadingClients)
            {
                IEnumerable<ClientData> clientsList = data.ClientSummaries.Where(
                    officeClientSummary => officeClientSummary.ClientId.ConnectionKey == nhaConnectionKey)
                .Select(summary => 
                {
                    // The comparer matches on first name, last name and birth date only. A client
                    // with another number but the same name and birth date still counts as a
                    // duplicate. Each summary scans all of existingClients.
                    var duplicate = existingClients.Contains(summary, new OfficeClientSummaryEqualityComparer());
                    var client = new ClientData(summary.ClientId, summary.ClientNumber, summary.LastName, summary.FirstName, summary.BirthDate, duplicate);
                    // ClearAvailableClients removes this handler again before the rows are
                    // dropped.
                    client.ChosenStateChanged += OnClientChosenStateChanged;
                    if (duplicate)
                        duplicatesDetected = true;
                    return client;
                });

                AvailableClients.AddRange(clientsList);

                if (IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
                {
                    // The message depends on the cumulative flag, so once one page held a
                    // duplicate, later pages keep the message.
                    ErrorStatus = duplicatesDetected ? GetLocalizedString("String.ZENTATRA.ImportClients.ErrorStatus.DuplicatesAreBold") : null;
                }
                else
                {
                    ErrorStatus = duplicatesDetected ? GetLocalizedString("String.ImportClients.ErrorStatus.DuplicatesAreBold") : null;
                }

                RefreshCommandsState();

                // The next page starts at the raw count received, not at the number of rows kept
                // after the filter. For example, with 250 clients and a batch of 100, the requests
                // start at 0, 100 and 200, and the third reply brings the count to 250, which ends
                // the loop. A reply with zero summaries ends the loop as well.
                numberOfClientsReceived += data.ClientSummaries.Length;
                if (numberOfClientsReceived < numberOfClientsInRepository && data.ClientSummaries.Length > 0)
                {
                    RequestSomeClients();
                }
                else
                {
                    Status = ImportStatus.ReadyToImport;
                }
            }
        }

        /// <summary>
        /// Moves from Requested to InProgress, which hides Import and shows the progress commands.
        /// </summary>
        private void OnMigrationStarted(MigrationStartedEvent e)
        {
            Status = ImportStatus.InProgress;
            RefreshCommandsState();
        }

        /// <summary>
        /// Migrated ids and errors are gathered before UpdateStatus, because UpdateStatus and
        /// UpdateErrorStatus read migrationErrors.
        /// </summary>
        private void OnMigrationProgress(MigrationProgressEvent e)
        {
            CollectMigratedClients(e.MigrationInfo);
            CollectErrors(e.MigrationInfo);
            UpdateStatus(e.MigrationInfo);
        }

        /// <summary>
        /// Status is set before UpdateStatus and HandleErrors, because UpdateStatus chooses its
        /// abort text by reading Status. Rows become selectable again, but their CanBeChosen stays
        /// as ExecuteImport left it.
        /// </summary>
        private void OnMigrationAborted(MigrationAbortedEvent e)
        {
            Status = ImportStatus.Aborted;
            CanSelectClients = true;
            CollectErrors(e.MigrationInfo);
            UpdateStatus(e.MigrationInfo);
            HandleErrors();
            RefreshCommandsState();
            importClientsUiSensor?.Dispose();
        }

        /// <summary>
        /// Runs the same steps as the abort handler, and also sets the progress severities from the
        /// final error count.
        /// </summary>
        private void OnMigrationFinished(MigrationFinishedEvent e)
        {
            Status = ImportStatus.Finished;
            CanSelectClients = true;
            CollectErrors(e.MigrationInfo);
            UpdateStatus(e.MigrationInfo);
            HandleErrors();
            UpdateProgressSeverity();
            RefreshCommandsState();
            importClientsUiSensor?.Dispose();
        }

        /// <summary>
        /// Any collected error, file-wide or per client, turns both severities to Warning.
        /// Otherwise both become Success.
        /// </summary>
        private void UpdateProgressSeverity()
        {
            ProgressSeverity = migrationErrors.Count > 0 ? Severity.Warning : Severity.Success;
            ProgressBarSeverity = migrationErrors.Count > 0 ? Severity.Warning : Severity.Success;
        }

        /// <summary>
        /// Events for other connections are ignored. The status saved before the close request
        /// decides what comes next: OpeningFile opens the newly chosen file, and Closing ends the
        /// dialog.
        /// </summary>
        private async void OnOfficeDisconnected(OfficeDisconnectedEvent e)
        {
            if (e.Connection == nhaConnectionKey )
            {
                isWaitingForOfficeToDisconnect = false;

                this.Log().Info("ImportClients dialog is handling OfficeDisconnectedEvent.");

                if (Status == ImportStatus.OpeningFile)
                {
                    await OpenFile();
                }

                if (Status == ImportStatus.Closing)
                {
                    Close();
                }
            }
        }

        private void OnClientChosenStateChanged(object sender, EventArgs e)
        {
            RefreshCommandsState();
        }

        #endregion


        #region Office Interface

        /// <summary>
        /// Opens the connection through taskService. A migrator is opened only if the connection
        /// reached Opened. The result is true only when both succeed. Otherwise the failure is
        /// logged, a warning ErrorStatus is shown, and the caller falls back to ReadyToImport.
        /// </summary>
        private async Task<bool> OpenMigration()
        {
            nhaConnectionKey = await taskService.Run(() =>
            OfficeConnectionHelper.OpenNoahConnection(officeSystemManager.Value, FilePath, true, fittingSupport.Value.Connection));

            if (IsConnectionOpened)
            {
                // Both the connection and fittingSupport's connection go to the migrator. A null
                // id is treated as failure and falls through to the error path.
                migrationId = officeDataMigrator.Value.OpenOfficeMigrator(nhaConnectionKey, fittingSupport.Value.Connection);
                if (migrationId != null)
                {
                    return true;
                }
            }

            this.Log().Error("Connection to *.nhax file failed. Connection status is: {0}", nhaConnectionKey.ConnectionStatus);

            ErrorStatus = GetLocalizedString("String.ImportClients.ErrorStatus.ConnectionFailed");
            ErrorStatusSeverity = Severity.Warning;
            ErrorInlineStatusSeverity = Severity.Warning;
            return false;
        }
        
        /// <summary>
        /// The migrator is closed before the connection. Both callers check IsConnectionOpened
        /// first, so the key is set and the dialog then waits for the disconnect event.
        /// </summary>
        private void RequestCloseMigration()
        {
            if (migrationId != null)
            {
                officeDataMigrator.Value.CloseOfficeMigrator(migrationId);
            }

            if (nhaConnectionKey != null)
            {
                isWaitingForOfficeToDisconnect = true;

                this.Log().Info("ImportClients dialog is waiting for OfficeDisconnectedEvent.");

                OfficeConnectionHelper.CloseConnection(officeSystemManager.Value, nhaConnectionKey);
            }
        }

        #endregion Office Interface

        #region Private Methods

        /// <summary>
        /// Every close path ends here. Migrated client ids are published only when at least one
        /// client was migrated, and the dialog result is always true.
        /// </summary>
        private void Close()
        {
            NotifyMigrationFinished();
            DialogResult = true;
        }

        /// <summary>
        /// Each open starts from an empty list. On success the status stays LoadingClients until
        /// the last page arrives or the file turns out empty. On failure it returns to
        /// ReadyToImport.
        /// </summary>
        private async Task OpenFile()
        {
            ClearAvailableClients();
            Status = ImportStatus.LoadingClients;

            if (await OpenMigration())
            {
                await LoadAvailableClients();              
            }
            else
            {
                Status = ImportStatus.ReadyToImport;
            }
            RefreshCommandsState();
        }

        /// <summary>
        /// Loads the whole client list of the current connection in one call: first the count, then
        /// rows from 0 to that count. Only summaries whose key matches that connection are kept.
        /// </summary>
        private void LoadExistingClients()
        {
            var repositorySummary = officeClientManager.Value.LoadClientRepositorySummary(fittingSupport.Value.Connection);
            var clientSummaries = officeClientManager.Value.LoadClientSummaryWithoutSessionInfo(fittingSupport.Value.Connection, 0, repositorySummary.NumberOfClients);
            existingClients = clientSummaries.Where(
                    officeClientSummary => officeClientSummary.ClientId.ConnectionKey == fittingSupport.Value.Connection).ToArray();
        }

        /// <summary>
        /// Handlers are detached before the rows are cleared, so removed rows cannot trigger
        /// command refreshes. Collected migration errors and migrated ids are left as they are.
        /// </summary>
        private void ClearAvailableClients()
        {
            AvailableClients.Items.ForEach(client => (client as ClientData).ChosenStateChanged -= OnClientChosenStateChanged);
            AvailableClients.Clear();
            duplicatesDetected = false;
            ErrorStatus = null;
            ErrorStatusSeverity = Severity.Normal;
            ErrorInlineStatusSeverity = Severity.Normal;
            RefreshCommandsState();
        }

        /// <summary>
        /// Resets the paging offset for the new file and reads the total it reports.
        /// </summary>
        private async Task LoadAvailableClients()
        {
            numberOfClientsReceived = 0;
            var repositorySummary = await taskService.Run(() => officeClientManager.Value.LoadClientRepositorySummary(nhaConnectionKey));
            numberOfClientsInRepository = repositorySummary.NumberOfClients;
            // An empty file sends no request at all, so the status changes to ReadyToImport here
            // instead of in OnClientSummaryReadyEvent.
            if (numberOfClientsInRepository > 0)
            {
                RequestSomeClients();
            }
            else
            {
                Status = ImportStatus.ReadyToImport;
            }
        }

        /// <summary>
        /// Asks for the next page of up to 100 summaries, starting at numberOfClientsReceived;
        /// after 200 received, the request covers offsets 200 to 299. Nothing is returned here, and
        /// the paging loop goes on in OnClientSummaryReadyEvent.
        /// </summary>
        private void RequestSomeClients()
        {
            officeClientManager.Value.RequestClientSummaryWithoutSessionInfo(nhaConnectionKey, numberOfClientsReceived, ClientsBatchCount);
        }

        /// <summary>
        /// A null info, a null report or a report without error details adds nothing.
        /// </summary>
        private void CollectErrors(OfficeMigratorInfo info)
        {
            if (info == null) return;

            var migratorReport = info.OfficeMigratorReport;
            if (migratorReport != null)
            {
                if (migratorReport.ErrorDetails != null && migratorReport.ErrorDetails.Length > 0)
                {
                    lock (lockObj)
                    {
                        migrationErrors.Add(migratorReport);

                        var clientId = migratorReport.SourceClientId;
                        if(clientId != null)
                        {
                            // First needs a row with this source id in AvailableClients. The row
                            // is marked so the list can show that it has errors.
                            var client =
                                AvailableClients.Items.First(
                                    client => (client as ClientData).ClientId.Equals(clientId)) as ClientData;
                            client.HasErrors = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each report with a destination id writes an activity log entry for that new client and
        /// keeps the id for the publish on close.
        /// </summary>
        private void CollectMigratedClients(OfficeMigratorInfo info)
        {
            var migratorReport = info.OfficeMigratorReport;
            if (migratorReport != null && migratorReport.DestinationClientId != null)
            {
                officeLoggingDataManager.Value.AddHipaaActivityLog(
                    migratorReport.DestinationClientId,
                    OfficeHipaaActivityType.ClientImported);
                migratedClients.Add(migratorReport.DestinationClientId);
            }
        }

        private void NotifyMigrationFinished()
        {
            if (migratedClients.Count > 0)
            {
                PublishEvent<ClientsMigrationFinished>(new ClientsMigrationFinished { MigratedClients = migratedClients.ToArray() });
            }
        }

        /// <summary>
        /// Runs only when at least one report was collected. It writes the log and then rebuilds
        /// the ErrorDetails text and the per-row error lists.
        /// </summary>
        private void HandleErrors()
        {
            if (migrationErrors.Count > 0)
            {
                LogErrors(migrationErrors);
                BuildErrorDetails();
            }
        }

        /// <summary>
        /// Writes one header line, then one line per error detail. Per-client lines carry the
        /// client id and the session id, which is empty when the session is null. File-wide lines
        /// carry only the type and the message.
        /// </summary>
        private void LogErrors(IEnumerable<OfficeMigratorReport> errors)
        {
            var errorLogMessageBuilder = new StringBuilder();
            errorLogMessageBuilder.AppendLine("Error(s) occured during importing client data.");
            foreach (var migrationError in errors)
            {
                if(migrationError.SourceClientId != null)
                {
                    foreach(var errorDetail in migrationError.ErrorDetails)
                    {
                        errorLogMessageBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, "ClientId = {0} | SessionId = {1} | ErrorType = {2} | ErrorMessage = {3}",
                            migrationError.SourceClientId,
                            errorDetail.SessionId != null ? errorDetail.SessionId.Id : null,
                            errorDetail.ErrorType,
                            errorDetail.ErrorMessage));
                    }
                }
                else
                {                    
                    foreach(var errorDetail in migrationError.ErrorDetails)
                    {
                        errorLogMessageBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, "ErrorType = {0} | ErrorMessage = {1}",
                            errorDetail.ErrorType, errorDetail.ErrorMessage));
                    }
                }
            }

            this.Log().Error(errorLogMessageBuilder.ToString());
        }

        /// <summary>
        /// ErrorDetails is rebuilt from all collected reports. File-wide errors come first and each
        /// appears once, then errors grouped by source client.
        /// </summary>
        private void BuildErrorDetails()
        {
            var errorDetailsBuilder = new StringBuilder();
            // Details count as equal when their type, session id and message match. Repeats of a
            // file-wide error across reports therefore appear once.
            migrationErrors.Where(error => error.SourceClientId == null).SelectMany(error => error.ErrorDetails).Distinct(new OfficeMigratorErrorDetailsEqualityComparer())
                .ForEach(errorDetails =>
            {
                string errorType;
                // UnknownError shows the raw message inside a format string. Every other type is
                // looked up by appending the enum member's name to the key prefix.
                if (errorDetails.ErrorType == OfficeMigratorErrorType.UnknownError)
                {
                    errorType = string.Format(CultureInfo.InvariantCulture, GetLocalizedString("String.ImportClients.ErrorDetails.ErrorType.UnknownError.Format(ErrorMessage)"),
                        errorDetails.ErrorMessage);
                }
                else
                {
                    errorType = GetLocalizedString("String.ImportClients.ErrorDetails.ErrorType." + errorDetails.ErrorType.ToString());
                }

                string errorMessage = string.Format(CultureInfo.InvariantCulture, GetLocalizedString("String.ImportClients.ErrorDetails.Format(ErrorMessage)"), errorType);
                errorDetailsBuilder.AppendLine(errorMessage);
            });

            // Several reports for the same source client are merged into one group holding all of
            // their details.
            migrationErrors.Where(error => error.SourceClientId != null).GroupBy(error => error.SourceClientId).Select(
                group => new OfficeMigratorReport
                {
                    SourceClientId = group.Key,
                    ErrorDetails = group.SelectMany(erros => erros.ErrorDetails).ToArray()
                }).ForEach(error =>
                {
                    // The row may be missing, so client can be null. Its messages still reach
                    // ErrorDetails, and in the legacy format the number and name fields come out
                    // empty.
                    var client = AvailableClients.Items.FirstOrDefault(client => (client as ClientData).ClientId.Equals(error.SourceClientId)) as ClientData;

                    // Keeps the text lines unique for this client. Two details with different
                    // session ids but the same session date and a known type format to the same
                    // enhanced text. Both go into the row's Errors, but the line is written to
                    // ErrorDetails once.
                    var errorMessages = new HashSet<string>();

                    foreach (var errorDetail in error.ErrorDetails.Distinct(new OfficeMigratorErrorDetailsEqualityComparer()))
                    {
                        string errorType;
                        if (errorDetail.ErrorType == OfficeMigratorErrorType.UnknownError)
                        {
                            errorType = string.Format(CultureInfo.InvariantCulture, GetLocalizedString("String.ImportClients.ErrorDetails.ErrorType.UnknownError.Format(ErrorMessage)"),
                                errorDetail.ErrorMessage);
                        }
                        else
                        {
                            errorType = GetLocalizedString("String.ImportClients.ErrorDetails.ErrorType." + errorDetail.ErrorType.ToString());
                        }

                        string errorMessage;
                        // The enhanced text carries only the session date and the error type. The
                        // legacy text adds the client number, last name and first name.
                        if (IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
                        {
                            errorMessage = string.Format(CultureInfo.InvariantCulture, GetLocalizedString("String.ImportClients.ErrorDetails.Format(SessionDate.ErrorMessage)"),
                            displayDateTimeProvider.Value.ToShortDateString(errorDetail.SessionDate, false), errorType);
                        }
                        else
                        {
                            errorMessage = string.Format(CultureInfo.InvariantCulture, GetLocalizedString("String.ImportClients.ErrorDetails.Format(ClientNumber.LastName.FirstName.SessionDate.ErrorMessage)"),
                            client?.ClientNumber, client?.LastName, client?.FirstName,
                            displayDateTimeProvider.Value.ToShortDateString(errorDetail.SessionDate, false), errorType);
                        }

                        // The row's error collection is created on the first error added to it.
                        if(client != null && client.Errors == null)
                        {
                            client.Errors = new ObservableCollection<ClientMigrationError>();
                        }
                        client?.Errors.Add(new ClientMigrationError(errorMessage) { Parent = client });

                        AvailableClients.RefreshExpandedItem(client);
                        
                        errorMessages.Add(errorMessage);
                    }

                    foreach(var errorMessage in errorMessages)
                    {
                        errorDetailsBuilder.AppendLine(errorMessage);
                    }
                });

                // Assigned once after both passes, so the bound text changes a single time.
                ErrorDetails = errorDetailsBuilder.ToString();
        }

        /// <summary>
        /// A null info clears every status field. Otherwise the status is shown for the client the
        /// report names, then the progress, and then the end-state text that matches the Status the
        /// caller has already set.
        /// </summary>
        private void UpdateStatus(OfficeMigratorInfo info)
        {
            if (info != null)
            {
                UpdateErrorStatus();

                var migratorReport = info.OfficeMigratorReport;
                if (migratorReport != null && migratorReport.SourceClientId != null)
                {
                    // First needs a row with the report's source id. The last name of that row
                    // becomes the current status line.
                    CurrentClientMigrationStatus = ((ClientData)AvailableClients.Items.First(
                        client => (client as ClientData).ClientId.Equals(info.OfficeMigratorReport.SourceClientId))).LastName;
                }
                UpdateProgressStatus(info);
                // After an abort the current-client line is cleared. The enhanced layout writes
                // the abort message into it, and the legacy layout writes it into FinishedStatus.
                if (Status == ImportStatus.Aborted)
                {
                    CurrentClientMigrationStatus = null;
                    if (IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
                    {
                        CurrentClientMigrationStatus = GetLocalizedString("String.ImportClients.FinishedStatus.ImportAborted");
                        ProgressBarSeverity = Severity.Warning;
                    }
                    else
                    {
                        FinishedStatus = GetLocalizedString("String.ImportClients.FinishedStatus.ImportAborted");
                        FinishedStatusSeverity = Severity.Warning;
                    }
                }
                else if(Status == ImportStatus.Finished)
                {
                    CurrentClientMigrationStatus = null;
                    if (IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
                    {
                        // Enhanced finish text: per-client errors give the failed message,
                        // file-wide errors alone give "completed with errors", and no errors give
                        // "successful".
                        if (migrationErrors.Count > 0)
                        {
                            if (migrationErrors.Any(error => error.SourceClientId != null))
                            {
                                CurrentClientMigrationStatus = GetLocalizedString("String.ZENTATRA.ImportClients.ErrorStatus.FailedMessage");
                            }
                            else
                            {
                                CurrentClientMigrationStatus = GetLocalizedString("String.ImportClients.FinishedStatus.ImportCompletedWithErrors");
                            }

                            ProgressBarSeverity = Severity.Warning;
                        }
                        else
                        {
                            CurrentClientMigrationStatus = GetLocalizedString("String.ImportClients.FinishedStatus.ImportSuccessful");
                            ProgressBarSeverity = Severity.Success;
                        }
                    }
                    else
                    {
                        FinishedStatus = migrationErrors.Count > 0
                        ? GetLocalizedString("String.ImportClients.FinishedStatus.ImportCompletedWithErrors")
                        : GetLocalizedString("String.ImportClients.FinishedStatus.ImportSuccessful");
                    }
                }
            }
            else
            {
                ClearStatus();
            }
        }

        /// <summary>
        /// Only the legacy layout uses this. Once any per-client error exists, the warning is set,
        /// and this method never clears it.
        /// </summary>
        private void UpdateErrorStatus()
        {
            if (!IsFeatureEnabled(FeatureName.GenieNextFunctionalityEnhancements))
            {
                if (migrationErrors.Any(error => error.SourceClientId != null))
                {
                    ErrorStatus = GetLocalizedString("String.ImportClients.ErrorStatus.FailedMessage");
                    ErrorStatusSeverity = Severity.Warning;
                }
            }
        }

        /// <summary>
        /// Without failures the arguments are successes and total. With failures the first argument
        /// counts both: 8 migrated, 2 failed out of 20 gives 10, 20 and 2.
        /// </summary>
        private void UpdateProgressStatus(OfficeMigratorInfo info)
        {
            Progress = info.PercentMigrated;
            if (info.ClientsMigrationFailed == 0)
            {
                ProgressStatus = string.Format(CultureInfo.InvariantCulture, GetLocalizedString("String.ImportClients.ProgressStatus.Format(ClientsMigrated.Total)"),
                                               info.ClientsSuccessfullyMigrated, info.ClientsTotalToMigrate);
            }
            else
            {
                ProgressStatus = string.Format(CultureInfo.InvariantCulture, GetLocalizedString("String.ImportClients.ProgressStatus.Format(ClientsMigrated.Total.Failed)"),
                                               info.ClientsSuccessfullyMigrated + info.ClientsMigrationFailed, info.ClientsTotalToMigrate, info.ClientsMigrationFailed);
            }
        }

        /// <summary>
        /// Resets the status fields UpdateStatus writes. ProgressText follows through the Progress
        /// setter.
        /// </summary>
        private void ClearStatus()
        {
            ErrorStatus = null;
            ErrorStatusSeverity = Severity.Normal;

            CurrentClientMigrationStatus = null;
            Progress = 0;
            ProgressStatus = null;

            FinishedStatus = null;
            FinishedStatusSeverity = Severity.Normal;
        }

        /// <summary>
        /// Recomputes the selection flags in one pass over a snapshot of the rows, refreshes every
        /// command, then updates AllClientsSelected. With three rows, two of them chosen and one of
        /// those a duplicate, import, deselect and deselect-duplicates are enabled, select-all is
        /// enabled, and AllClientsSelected becomes false. An empty list leaves import disabled and
        /// sets AllClientsSelected to true.
        /// </summary>
        private void RefreshCommandsState()
        {
            if (suppressRefreshCommandsState)
                return;

            var anyClientSelected = false;
            var anyClientUnselected = false;
            var anyClientDuplicateSelected = false;

            foreach (ClientData client in AvailableClients.Items.ToList())
            {
                if (client.IsChosen)
                {
                    anyClientSelected = true;
                    if (client.IsDuplicate)
                        anyClientDuplicateSelected = true;
                }                    
                else
                    anyClientUnselected = true;
            }

            anyClientsSelectedForImport = anyClientSelected;
            canExecuteSelectAll = anyClientUnselected;
            canExecuteDeselectAll = anyClientSelected;
            canExecuteDeselectDuplicates = anyClientDuplicateSelected;

            allCommands.ForEach(command => command.Refresh());
            AllClientsSelected = !anyClientUnselected;
        }

        #endregion Private Methods


        #region Logging

        /// <summary>
        /// Null when no logger was supplied to the constructor.
        /// </summary>
        private readonly Lazy<ILogging<ImportClientsViewModel>> logging;

        public ILogging Logging
        {
            get { return logging?.Value; }
        }

        #endregion


        /// <summary>
        /// States of one dialog session. The code compares them only by name, so the order they are
        /// declared in does not matter here.
        /// </summary>
        public enum ImportStatus
        {
            /// <summary>
            /// A new file was chosen; the status stays here while an earlier connection is still
            /// disconnecting.
            /// </summary>
            OpeningFile,
            LoadingClients,
            ReadyToImport,
            /// <summary>
            /// StartMigration was called, but MigrationStartedEvent has not arrived yet.
            /// </summary>
            Requested,
            InProgress,
            Aborted,
            Finished,
            /// <summary>
            /// A close was asked for; the dialog ends once the disconnect arrives or at once when
            /// no connection is open.
            /// </summary>
            Closing,
            AbortRequested
        }

        #region Helper Classes

        /// <summary>
        /// Treats two summaries as the same person when first name, last name and birth date match.
        /// Client number and id are ignored.
        /// </summary>
        private class OfficeClientSummaryEqualityComparer : EqualityComparer<OfficeClientSummary>
        {
            public override bool Equals(OfficeClientSummary x, OfficeClientSummary y)
            {
                if (ReferenceEquals(x, y))
                    return true;
                if (x == null || y == null)
                    return false;

                // string.Equals here is ordinal and case sensitive, so names that differ only in
                // case are not duplicates.
                return string.Equals(x.FirstName, y.FirstName) && string.Equals(x.LastName, y.LastName) &&
                       x.BirthDate.Equals(y.BirthDate);

            }

            public override int GetHashCode(OfficeClientSummary obj)
            {
                if (obj == null)
                    return 0;

                unchecked
                {
                    int hashCode = 0;
                    // Mixes the three compared fields with a multiply-by-397 and xor step. A null
                    // name adds zero, so summaries that are equal also hash equally.
                    hashCode = (hashCode * 397) ^ (obj.FirstName != null ? obj.FirstName.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.LastName != null ? obj.LastName.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ obj.BirthDate.GetHashCode();
                    return hashCode;
                }
            }
        }

        /// <summary>
        /// Treats two error details as equal when their error type, session id and message all
        /// match. The session date plays no part.
        /// </summary>
        private class OfficeMigratorErrorDetailsEqualityComparer : EqualityComparer<OfficeMigratorErrorDetails>
        {
            public override bool Equals(OfficeMigratorErrorDetails x, OfficeMigratorErrorDetails y)
            {
                if (ReferenceEquals(x, y))
                    return true;
                if (x == null || y == null)
                    return false;

                // Used by BuildErrorDetails to drop repeated details, both file-wide and within
                // one client's group.
                return x.ErrorType == y.ErrorType && x.SessionId == y.SessionId && x.ErrorMessage == y.ErrorMessage;
            }

            public override int GetHashCode(OfficeMigratorErrorDetails obj)
            {
                if (obj == null)
                    return 0;

                unchecked
                {
                    int hashCode = 0;
                    // Hashes the same three fields as Equals, with the same 397 multiply and xor.
                    // A null session or message contributes zero.
                    hashCode = (hashCode * 397) ^ obj.ErrorType.GetHashCode();
                    hashCode = (hashCode * 397) ^ (obj.SessionId != null ? obj.SessionId.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.ErrorMessage != null ? obj.ErrorMessage.GetHashCode() : 0);
                    return hashCode;
                }
            }
        }

        #endregion Helper Classes
    }
}
