/*
 * Provides two activity-log export commands, one for all clients and one for the selected clients.
 * Both are available only in standalone mode and enabled only when the activity-logging preference
 * is on. A user-flow-ready event reads the standalone condition and the preference, and
 * client-selection events keep a private copy of the selected ids. Running either command asks for
 * a file name through a save dialog, fetches the log records from the office logging data manager
 * and saves them. If saving does not succeed, an error confirmation dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ExportClientActivityLogModule : MenuAndToolBarCommandModule
    {
        /// <summary>
        /// Chooses only the dialog title and default file name in GetFilename.
        /// </summary>
        private enum Mode
        {
            ExportAll = 0,
            ExportSelected = 1,
        }

        /// <summary>
        /// Location of the boolean preference that enables both export commands.
        /// </summary>
        private readonly PreferencePath activityLoggingPath = new PreferencePath {Category = "ActivityLogging", Element = "ActivityLog"};

        private UICommand exportAllCommand;
        private UICommand exportSelectedCommand;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IOfficeLoggingDataManager> officeLoggingDataManager;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        private readonly IShowDialogService showDialogService;
        /// <summary>
        /// Both flags stay false until a ready user-flow event, so until then the commands are
        /// unavailable and disabled.
        /// </summary>
        private bool isStandAlone;
        private bool isActivityLogEnabled;
        /// <summary>
        /// Private copy of the selection; it is cleared and refilled on every selection event.
        /// </summary>
        private readonly List<OfficeClientId> selectedClients = new List<OfficeClientId>();

        [ImportingConstructor]
        public ExportClientActivityLogModule(
            Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IOfficeLoggingDataManager> officeLoggingDataManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            IModuleSupport moduleSupport,
            IShowDialogService showDialogService,
            [Instance(IsOptional = true)] Lazy<ILogging<ExportClientActivityLogModule>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging == null ? null : logging.Value)
        {
            this.preferenceManager = preferenceManager;
            this.confirmationService = confirmationService;
            this.officeLoggingDataManager = officeLoggingDataManager;
            this.phoenixStringResolver = phoenixStringResolver;
            this.showDialogService = showDialogService;
        }

        public override void Initialize()
        {
            // Both commands share IsActivityLogAvailable, so both appear only in standalone mode.
            exportAllCommand = CreateCommand("MenuAndToolBar.ExportActivityLog.ExportAll", ExecuteExportAll, CanExecuteExportAll, IsActivityLogAvailable);
            RegisterCommand(exportAllCommand);

            exportSelectedCommand = CreateCommand("MenuAndToolBar.ExportActivityLog.ExportSelected", ExecuteExportSelected, CanExecuteExportSelected, IsActivityLogAvailable);
            RegisterCommand(exportSelectedCommand);

            SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReady, EventThread.UIThread);
            SubscribeToEvent<ClientsSelectionChangedEvent>(OnClientsSelectionChanged, EventThread.UIThread);
        }

        private void OnUserFlowReady(UserFlowReadyEvent e)
        {
            // An event with IsReady false is ignored and keeps the previous flag values.
            if(e.IsReady)
            { 
                isStandAlone = EvaluateCondition("IsStandalone", this.FittingSupport.Value.SessionId);
                isActivityLogEnabled = GetActivityLogPreference();
                RefreshCommands();
            }
        }

        private void OnClientsSelectionChanged(ClientsSelectionChangedEvent e)
        {
            // Clearing first means a null selection leaves the list empty, which disables
            // ExportSelected.
            selectedClients.Clear();
            if (e.SelectedClients != null)
            {
                selectedClients.AddRange(e.SelectedClients);
            }
            RefreshCommands();
        }

        private bool CanExecuteExportSelected()
        {
            // Example: with the preference on and 0 selected clients the command is disabled; with
            // 2 it is enabled if the command manager also allows it.
            return isActivityLogEnabled && selectedClients.Count > 0 && CanExecute("MenuAndToolBar.ExportActivityLog.ExportSelected");
        }

        private void ExecuteExportSelected()
        {
            string filename = GetFilename(Mode.ExportSelected);
            // A cancelled dialog yields null, and then nothing is fetched or saved.
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            // ToArray passes a snapshot of the selection at the moment of execution.
            var selectedActivityLog = officeLoggingDataManager.Value.GetHipaaActivityLogForSelectedClients(this.selectedClients.ToArray());
            Save(filename, selectedActivityLog);
        }

        private bool IsActivityLogAvailable()
        {
            return isStandAlone;
        }

        private bool CanExecuteExportAll()
        {
            return isActivityLogEnabled && CanExecute("MenuAndToolBar.ExportActivityLog.ExportAll");
        }

        private void ExecuteExportAll()
        {
            string filename = GetFilename(Mode.ExportAll);
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            // Fetches records for every client over the current fitting connection.
            var allActivityLogs = officeLoggingDataManager.Value.GetHipaaActivityLogForAllClients(FittingSupport.Value.Connection);
            Save(filename, allActivityLogs);
        }

        private bool GetActivityLogPreference()
        {
            return preferenceManager.Value.GetPreference<bool>(activityLoggingPath);
        }

        private void Save(string filename, OfficeHipaaActivityLog[] selectedActivityLog)
        {
            var result = ClientActivityLogSupport.SaveActivityLog(filename, selectedActivityLog);
            // Only a status other than Success leads to logging and the error dialog.
            if (result.Status != ExportActivityLoggingStatus.Success)
            {
                if (result.Exception != null)
                {
                    this.Log().Warn("Error occured while saving HIPAA activity log.", result.Exception);
                }
                // The format string takes the status-specific header and the exception message as
                // its two arguments.
                string dialogMessageFormatString = this.phoenixStringResolver.Value.GetString(@"String.ExportActivityLog.ExportFailedDialog.Message.Format(Header.ExceptionDetails)");
                // The resource name is built from the status enum name, so each non-success status
                // needs a matching string resource.
                string resourceName = "String.ExportActivityLog.ExportFailedDialog.Message." + result.Status.ToString();
                string messageHeaderString = this.phoenixStringResolver.Value.GetString(resourceName);
                // Shows a single Ok button with no action. The message is built lazily: with a
                // non-empty exception message it is the formatted header plus details, otherwise
                // just the header.
                confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, Action>
                    {
                        {"Ok", null}
                    },
                    this.phoenixStringResolver.Value.GetStringResolver(@"String.ExportActivityLog.ExportFailedDialog.Title"),
                    () => result.Exception != null && !string.IsNullOrEmpty(result.Exception.Message)
                        ? string.Format(CultureInfo.InvariantCulture, dialogMessageFormatString, messageHeaderString, result.Exception.Message)
                        : messageHeaderString,
                    Severity.Error);
            }
        }

        private string GetFilename(Mode mode)
        {
            var saveFileDialog = new SaveFileDialog()
            {
                Title = phoenixStringResolver.Value.GetString(mode == Mode.ExportAll
                    ? "String.ExportActivityLog.ExportAll.Title"
                    : "String.ExportActivityLog.ExportSelected.Title"),
                Filter = FileFilterUtilities.BuildFileNameFilter(phoenixStringResolver.Value,FileFilter.Csv, FileFilter.Xml, FileFilter.CsvAndXml),
                FileName = phoenixStringResolver.Value.GetString(mode == Mode.ExportAll
                    ? "String.ExportActivityLog.ExportAll.DefaultFilename"
                    : "String.ExportActivityLog.ExportSelected.DefaultFilename"),
                FilterIndex = 1
            };

            var result = showDialogService.ShowDialog(saveFileDialog);

            // ShowDialog returns a nullable bool; only true returns the chosen file name, and
            // false or null returns null.
            if (result != null && result.Value)
            {
                return saveFileDialog.FileName;
            }

            return null;
        }
    }
}
