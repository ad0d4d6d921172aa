/*
 * Registers the menu and toolbar commands of a fitting application and decides when each one may
 * run. Initialize creates a first set of commands bound to methods of this class. It then waits
 * for the first UserFlowReadyEvent, which registers a second set that wraps commands looked up by
 * name and starts listening for session events. Most can-execute checks combine the base
 * CanExecute(id) with a check that the current view is not busy. A cached flag saying whether the
 * current fitting session has auto-fit results is read by the remove-auto-fit command and cleared
 * by session events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.GenieViews.Menu;
using Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration;
using Galmeria.Phoenix.GenieViews.ToolBar;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands
{
    /// <summary>
    /// Exported as a singleton IPhoenixModule, so the cached auto-fit flag below lives on this one
    /// module instance.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class SimpleMenuAndToolBarCommands : MenuAndToolBarCommandModule
    {
        /// <summary>
        /// Dependencies are held as Lazy&lt;T&gt;, so each service is only resolved the first time
        /// its Value is read inside a command or handler.
        /// </summary>
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<ITransferSettingsUsageLogger> transferSettingsUsageLogger;
        private readonly Lazy<IOfficeLoggingDataManager> officeLoggingDataManager;
        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<ITransferSettingsManager> transferSettingsManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession;
        private readonly Lazy<ISettingsReprescriber> settingsReprescriber;
        /// <summary>
        /// Null means "not yet known". The HasAutoFitResults getter fills it, and
        /// InvalidateHasAutoFitResults resets it to null.
        /// </summary>
        private bool? hasAutoFitResults;

        private bool HasAutoFitResults
        {
            get
            {
                // The auto-fit manager is queried only while the cache is null. For example, the
                // first read for session "A" queries and stores true. Later reads return true with
                // no query until an AutoFitResultsRemovedEvent or SessionDataLoadedEvent for "A"
                // clears it.
                return (hasAutoFitResults ?? (hasAutoFitResults = autoFitManager.Value.HasAutoFitResults(FittingSupport.Value.SessionId)))!.Value;
            }
        }

        /// <summary>
        /// The base class receives the view controller, command manager, fitting and selection
        /// support, module support and the logging value. Logging is optional, and when it is
        /// absent the base receives null. The view controller is kept both here and in the base.
        /// </summary>
        [ImportingConstructor]
        public SimpleMenuAndToolBarCommands(Lazy<IViewController> viewController, Lazy<IMenuAndToolBarCommandManager> commandManager, Lazy<IConfirmationService> confirmationService, Lazy<IUsageLogger> usageLogger, Lazy<ITransferSettingsUsageLogger> transferSettingsUsageLogger, Lazy<IOfficeLoggingDataManager> officeLoggingDataManager, Lazy<IAutoFitManager> autoFitManager, Lazy<ITransferSettingsManager> transferSettingsManager, Lazy<IProgramManager> programManager, Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession, Lazy<ISettingsReprescriber> settingsReprescriber, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, IModuleSupport moduleSupport, [Instance(IsOptional = true)] Lazy<ILogging<SimpleMenuAndToolBarCommands>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
        {
            this.viewController = viewController;
            this.confirmationService = confirmationService;
            this.usageLogger = usageLogger;
            this.transferSettingsUsageLogger = transferSettingsUsageLogger;
            this.officeLoggingDataManager = officeLoggingDataManager;
            this.autoFitManager = autoFitManager;
            this.transferSettingsManager = transferSettingsManager;
            this.programManager = programManager;
            this.transferSettingsSourceSession = transferSettingsSourceSession;
            this.settingsReprescriber = settingsReprescriber;
        }

        /// <summary>
        /// Each CreateCommand call pairs a command id with an execute delegate and a can-execute
        /// delegate, and RegisterCommand adds the result. These commands need no other named
        /// command, so they can be created before the user flow is ready.
        /// </summary>
        public override void Initialize()
        {
            UICommand command1 = CreateCommand("MenuAndToolBar.About", ExecuteAboutCommand, CanExecuteAboutCommand);
            RegisterCommand(command1);
            command1 = CreateCommand("MenuAndToolBar.EditPreferences", ExecuteEditPreferencesCommand, CanExecuteEditPreferencesCommand);
            RegisterCommand(command1);
            command1 = CreateCommand("MenuAndToolBar.GeneralHelp", ExecuteGeneralHelpCommand, CanExecuteGeneralHelpCommand);
            RegisterCommand(command1);
            command1 = CreateCommand("MenuAndToolBar.ProductSupport", ExecuteProductSupportHelp, CanExecuteProductSupportHelp);
            RegisterCommand(command1);
            command1 = CreateCommand("MenuAndToolBar.ProductSupport", ExecuteProductSupportHelp, CanExecuteProductSupportHelp);
            RegisterCommand(command1);
            // The three print commands share ExecutePrintCommand. Each one passes a different view
            // type name, which records where the print dialog was opened from, and checks its own
            // id for can-execute.
            command1 = CreateCommand("MenuAndToolBar.PrintFromMenu", () => ExecutePrintCommand(typeof(MenuView).FullName), () => CanExecutePrintCommand("MenuAndToolBar.PrintFromMenu"), null);
            RegisterCommand(command1);
            command1 = CreateCommand("MenuAndToolBar.PrintFromEndFitting", () => ExecutePrintCommand(typeof(NavigationLayout).FullName), () => CanExecutePrintCommand("MenuAndToolBar.PrintFromEndFitting"), null);
            RegisterCommand(command1);
            command1 = CreateCommand("MenuAndToolBar.PrintFromToolbar", () => ExecutePrintCommand(typeof(ToolBarView).FullName), () => CanExecutePrintCommand("MenuAndToolBar.PrintFromToolbar"), null);
            RegisterCommand(command1);
            command1 = CreateCommand("MenuAndToolBar.CalculatePrescribedSettings", ExecuteCalculatePrescribedSettingsCommand, CanExecuteCalculatePrescribedSettingsCommand);
            RegisterCommand(command1);
            command1 = CreateCommand("MenuAndToolBar.RemoveAutoFitResults", ExecuteRemoveAutoFitResultsCommand, CanExecuteRemoveAutoFitResultsCommand);
            RegisterCommand(command1);
            command1 = CreateCommand("MenuAndToolBar.TermsAndConditions", ExecuteTermsAndConditions, CanExecuteTermsAndConditions);
            RegisterCommand(command1);
            // The transfer-settings command has no separate can-execute method. Its lambda applies
            // the same allowed-and-not-busy check used for printing.
            command1 = CreateCommand("MenuAndToolBar.TransferSettings.S2T", ExecuteTransferSettingsCommand, () => CanExecute("MenuAndToolBar.TransferSettings.S2T") && !IsCurrentViewBusy);
            RegisterCommand(command1);

            // The second set of commands is deferred until the user flow reports ready, and that
            // handler runs on the main thread.
            SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReadyEvent, EventThread.MainThread);
        }

        private void OnUserFlowReadyEvent(UserFlowReadyEvent obj)
        {
            // Unsubscribing first means the commands and subscriptions below are set up only once,
            // even if the event is raised again.
            UnsubscribeFromEvent<UserFlowReadyEvent>(OnUserFlowReadyEvent);

            // These commands delegate to commands fetched by name, which are looked up only once
            // the user flow is ready. CompanyWebsite, InstructionsForUse and
            // OnlineRemoteAssistance all reuse the OpenWebsite command.
            IPhoenixCommand command = CreateCommand("MenuAndToolBar.CompanyWebsite", GetCommand("OpenWebsite"));
            RegisterCommand(command);
            command = CreateCommand("MenuAndToolBar.InstructionsForUse", GetCommand("OpenWebsite"));
            RegisterCommand(command);
            command = CreateCommand("MenuAndToolBar.ContextHelp", GetCommand("OpenHelp"));
            RegisterCommand(command);
            command = CreateCommand("MenuAndToolBar.Exit", GetCommand("To_End"));
            RegisterCommand(command);
            command = CreateCommand("MenuAndToolBar.ProductInformation", GetCommand("Launch_ProductInformation"));
            RegisterCommand(command);
            command = CreateCommand("MenuAndToolBar.OnlineRemoteAssistance", GetCommand("OpenWebsite"));
            RegisterCommand(command);
            command = CreateCommand("MenuAndToolBar.Save", GetCommand("SaveFittingSession"));
            RegisterCommand(command);
            command = CreateCommand("MenuAndToolBar.SaveSupportFile", GetCommand("SaveSupportFile"));
            RegisterCommand(command);
            command = CreateCommand("MenuAndToolBar.DemoFlex", GetCommand("To_DemoManager"));
            RegisterCommand(command);
            command = CreateCommand("MenuAndToolBar.ResourceCenter", GetCommand("Launch_ResourceCenter"));
            RegisterCommand(command);

            // Both events clear the cached auto-fit flag. They are handled on the main thread,
            // like the handler that subscribes them.
            SubscribeToEvent<AutoFitResultsRemovedEvent>(e => InvalidateHasAutoFitResults(e.FittingSessionId), EventThread.MainThread);
            SubscribeToEvent<SessionDataLoadedEvent>(e => InvalidateHasAutoFitResults(e.FittingSessionId), EventThread.MainThread);

            // Each requery suggestion is handed to the base RefreshCommands.
            SubscribeToEvent<ToolBarCommandsRequerySuggestedEvent>(OnToolBarCommandsRequerySuggestedEvent);
        }

        private void InvalidateHasAutoFitResults(string fittingSessionId)
        {
            // Events for other sessions leave the cache alone. For example, with current session
            // "A", an event for "B" keeps the cached value.
            if (fittingSessionId == FittingSupport.Value.SessionId)
            {
                hasAutoFitResults = null;
            }
        }

        private void OnToolBarCommandsRequerySuggestedEvent(ToolBarCommandsRequerySuggestedEvent e)
        {
            RefreshCommands();
        }

        private bool CanExecuteAboutCommand()
        {
            return CanExecute("MenuAndToolBar.About");
        }

        private void ExecuteAboutCommand()
        {
            viewController.Value.ActivateView("AboutView");
        }

        private bool CanExecuteEditPreferencesCommand()
        {
            // This check asks the view controller directly whether the active view is busy,
            // instead of reading IsCurrentViewBusy like the other checks.
            return CanExecute("MenuAndToolBar.EditPreferences") && !viewController.Value.IsActiveViewBusy();
        }

        private void ExecuteEditPreferencesCommand()
        {
            viewController.Value.ActivateView("PreferencesView");
        }

        private bool CanExecuteGeneralHelpCommand()
        {
            // Both conditions are required: the OpenHelp command must exist and accept the topic
            // key, and the menu id must be allowed. A missing OpenHelp command makes the first
            // part false through "?? false".
            return (GetCommand("OpenHelp")?.CanExecute("Help.GeneralHelp") ?? false) && CanExecute("MenuAndToolBar.GeneralHelp");
        }

        private void ExecuteGeneralHelpCommand()
        {
            // Because of the null-conditional call, a missing OpenHelp command turns this into a
            // no-op.
            GetCommand("OpenHelp")?.Execute("Help.GeneralHelp");
        }
    
        private bool CanExecuteProductSupportHelp()
        {
            return (GetCommand("OpenHelp")?.CanExecute("Help.6_ProductSupport") ?? false) && CanExecute("MenuAndToolBar.ProductSupport");
        }

        private void ExecuteProductSupportHelp()
        {
            // The null-forgiving operator relies on CanExecuteProductSupportHelp returning true
            // only when OpenHelp exists.
            GetCommand("OpenHelp")!.Execute("Help.6_ProductSupport");
        }

        private bool CanExecutePrintCommand(string id)
        {
            return CanExecute(id) && !IsCurrentViewBusy;
        }

        private void ExecutePrintCommand(string viewSource)
        {
            // The activity entry for the current client is written before the print configuration
            // view opens. It is therefore recorded even if nothing is printed afterwards.
            officeLoggingDataManager.Value.AddHipaaActivityLog(FittingSupport.Value.ClientId, OfficeHipaaActivityType.PrintClientData); // 242: Print is PrintClientData (the client's data printed)
            viewController.Value.ActivateView("PrintFunctionsConfigurationView");
            // The dialog-opened usage entry names the print configuration view and the source view
            // passed in by the menu, toolbar or end-fitting command.
            usageLogger.Value.DialogOpened(typeof(PrintFunctionsConfigurationView).FullName, viewSource);
        }

        private bool CanExecuteCalculatePrescribedSettingsCommand()
        {
            return CanExecute("MenuAndToolBar.CalculatePrescribedSettings") && !IsCurrentViewBusy;
        }

        private void ExecuteCalculatePrescribedSettingsCommand()
        {
            viewController.Value.ActivateView("CalculatePrescribedSettingsView");
        }

        private void ExecuteTransferSettingsCommand()
        {
            // Validation compares the transfer source session with the current fitting session.
            // Only Valid opens the wizard, and every other status goes to the information dialog
            // below.
            var validationResult = transferSettingsManager.Value
             .IsTransferSettingsValid(transferSettingsSourceSession.Value.GetSessionId(), FittingSupport.Value.SessionId);
            if (validationResult == TransferSettingsValidationStatus.Valid)
            {
                viewController.Value.ActivateView("TransferSettingsWizardViewFromTools");
            }
            else
            {
                // A status with no matching case leaves both texts as empty strings.
                var messageContent = string.Empty;
                var headerContent = string.Empty;
                switch (validationResult)
                {
                    case TransferSettingsValidationStatus.SidesMismatch:
                        messageContent = "String.TransferSettingsStartDialog.InfoDialogue.SidesMismatch".GetString();
                        headerContent = "String.TransferSettingsStartDialog.InfoDialogue.SidesMismatch.Header".GetString();
                        break;
                    case TransferSettingsValidationStatus.BinauralConflict:
                        messageContent = "String.TransferSettingsStartDialog.InfoDialogue.BinauralConflict".GetString();
                        headerContent = "String.TransferSettingsStartDialog.InfoDialogue.BinauralConflict.Header".GetString();
                        break;
                    case TransferSettingsValidationStatus.NoTargetInstruments:
                    // NoTargetInstruments and IgnoredTarget fall through to one shared message and
                    // header.
                    case TransferSettingsValidationStatus.IgnoredTarget:
                        messageContent = "String.TransferSettingsStartDialog.InfoDialogue.NoTargetInstruments".GetString();
                        headerContent = "String.TransferSettingsStartDialog.InfoDialogue.NoTargetInstruments.Header".GetString();
                        break;
                    case TransferSettingsValidationStatus.IncompatibleInstruments:
                        messageContent = "String.TransferSettingsStartDialog.InfoDialogue.IncompatiblePlatformTarget".GetString();
                        headerContent = "String.TransferSettingsStartDialog.InfoDialogue.IncompatiblePlatformTarget.Header".GetString();
                        break;
                    case TransferSettingsValidationStatus.RationaleMismatch:
                        // The rationale name is read from the source session's current
                        // configuration, not from the current fitting session.
                        var sessionId = transferSettingsSourceSession.Value.GetSessionId();
                        var rationale = programManager.Value.GetCurrentConfiguration(sessionId);
                        string rationaleName = string.Empty;
                        // The left side wins when it exists and has programs. Otherwise the
                        // rationale of the first right-side program is used. For example, with no
                        // left side, Right.Programs[0] supplies the name.
                        if (rationale.HasSide(StrictSide.Left) && rationale.Left.Programs.Any())
                        {
                            rationaleName = rationale.Left.Programs[0].RationaleValue.Name;
                        }
                        else
                        {
                            rationaleName = rationale.Right.Programs[0].RationaleValue.Name;
                        }
                        // The rationale name becomes part of the resource key
                        // "String.Common.Rationale.<name>", which gives a localized display name.
                        // That name is then inserted into the localized format using invariant
                        // culture.
                        messageContent = string.Format(System.Globalization.CultureInfo.InvariantCulture, "String.TransferSettingsStartDialog.InfoDialogue.RationaleMismatch.Format(RationaleName)".GetString(), $"String.Common.Rationale.{rationaleName}".GetString());
                        headerContent = "String.TransferSettingsStartDialog.InfoDialogue.RationaleMismatch.Header".GetString();
                        break;
                }

                // The failed status is logged before the dialog is shown, so it is recorded
                // whether or not the user reads the message.
                transferSettingsUsageLogger.Value.LogPreconditionValidationFailed(validationResult);

                // There is a single "Ok" button with a null action, so pressing it only dismisses
                // the dialog. The header and message are passed as delegates that capture the
                // texts chosen above.
                confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, Action> { { "Ok", null } },
                    () => headerContent,
                    () => messageContent,
                    Severity.Information,
                    true);
            }
        }

        private bool CanExecuteRemoveAutoFitResultsCommand()
        {
            // Because && short-circuits, the auto-fit query behind HasAutoFitResults runs only
            // when the command id is allowed. The busy check runs last.
            return CanExecute("MenuAndToolBar.RemoveAutoFitResults") &&
                   HasAutoFitResults && !IsCurrentViewBusy;
        }

        private void ExecuteRemoveAutoFitResultsCommand()
        {
            // Removal is handed to the represcriber, which asks the user with RemoveAutoFitResults
            // as the only cause. The cached flag is cleared when a matching
            // AutoFitResultsRemovedEvent arrives.
            settingsReprescriber.Value.AskUserForReprescription(new ReprescribeConfirmationConfig(new[] { ReprescriptionCause.RemoveAutoFitResults }), null, null);
        }

        private bool CanExecuteTermsAndConditions()
        {
            return CanExecute("MenuAndToolBar.TermsAndConditions");
        }

        /// <summary>
        /// Terms and conditions only depend on the id check, so this view can be opened even while
        /// the current view is busy.
        /// </summary>
        private void ExecuteTermsAndConditions()
        {
            viewController.Value.ActivateView("TermsAndConditionsView");
        }
    }
}
