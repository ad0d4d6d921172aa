/*
 * Offers pediatric toolbar commands for a coloring-book print view and a pediatric settings panel,
 * plus three id-only commands that together decide whether the pediatric settings dialog opens
 * automatically. The openPediatricSettings flag is seeded from a preference, can be reloaded, is
 * narrowed or widened by the decide step, and is consumed by the open step. Pediatric mode follows
 * enter and leave events, which are subscribed only after the first UserFlowReadyEvent. Both that
 * mode and the client's age group gate whether the commands are available.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Preferences;
using System;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class PediatricFittingModeCommands : MenuAndToolBarCommandModule
    {
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Reloaded from the clinical data manager in the decide step and on entering pediatric
        /// mode.
        /// </summary>
        private PediatricClient pediatricClient;
        private bool isPediatricModeActive;
        private bool openPediatricSettings;
        /// <summary>
        /// A null client falls back to 3, so the result is false both when there is no client and
        /// when the age group index is 3; any other index gives true.
        /// </summary>
        private bool hasPediatricAge => (pediatricClient?.PediatricAgeGroupIndex ?? 3) != 3;

        [ImportingConstructor]
        public PediatricFittingModeCommands(Lazy<IViewController> viewController,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IPreferenceManager> preferenceManager, 
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<PediatricFittingModeCommands>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
        {
            this.viewController = viewController;
            this.confirmationService = confirmationService;
            this.clinicalDataManager = clinicalDataManager;
            this.preferenceManager = preferenceManager;
        }

        public override void Initialize()
        {
            UICommand command = CreateCommand("MenuAndToolBar.ColoringBooks", ExecuteColoringBooks, CanExecuteColoringBooks, IsAvailableColoringBooks);
            RegisterCommand(command);

            // Built as a dedicated command type and filled without a graphic key, unlike the
            // coloring-book command created through CreateCommand.
            UICommand openPediatricPanel = new PediatricControlPanelCommand(ExecutePediatricPanel, CanExecutePediatricPanel, IsAvailablePediatricPanel);
            FillCommandPropertiesWithoutGraphicKey(openPediatricPanel, "MenuAndToolBar.PediatricPanel");
            RegisterCommand(openPediatricPanel);

            // These three commands can always execute and are addressed by id. Their effects
            // combine as follows: reset reloads the flag, decide may clear or set it, and
            // open-if-allowed consumes it.
            RegisterCommand(new PhoenixCommand(ExecuteResetOpenPediatricSettingsOnce, o => true) { Id = "ResetOpenPediatricSettingsOnce" });
            RegisterCommand(new PhoenixCommand(ExecuteDecideToOpenPediatricSettingsDialog, o => true) { Id = "DecideToOpenPediatricSettingsDialog" });
            RegisterCommand(new PhoenixCommand(ExecuteOpenPediatricSettingsIfAllowed, o => true) { Id = "OpenPediatricSettingsIfAllowed" });

            // The initial value of the automatic-open flag comes from the show-at-least-once
            // preference.
            openPediatricSettings = preferenceManager.Value.GetPreference<bool>(PediatricFittingModePreferencePaths.ShowPediatricPanelAtLeastOncePath);

            SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReadyEvent, EventThread.UIThread);
        }

        private void OnUserFlowReadyEvent(UserFlowReadyEvent obj)
        {
            // Unsubscribing makes this a one-time switch: pediatric mode events raised before the
            // first UserFlowReadyEvent are not handled.
            UnsubscribeFromEvent<UserFlowReadyEvent>(OnUserFlowReadyEvent);
            SubscribeToEvent<PediatricFittingModeEnterEvent>(OnPediatricFittingModeEntered, EventThread.UIThread);
            SubscribeToEvent<PediatricFittingModeLeftEvent>(OnPediatricFittingModeLeft, EventThread.UIThread);
        }

        private void ShowPediatricSettingsDialog()
        {
            confirmationService
                .Value
                .Builder()
                .UseConfirmationView("PediatricSettingsView")
                .ShowModal();
        }

        private void ExecuteResetOpenPediatricSettingsOnce(object obj)
        {
            openPediatricSettings = preferenceManager.Value.GetPreference<bool>(PediatricFittingModePreferencePaths.ShowPediatricPanelAtLeastOncePath);
        }

        private void ExecuteDecideToOpenPediatricSettingsDialog(object obj)
        {
            // "Fitting start" here means only that the session is not in fine tuning.
            bool isFittingStart = !FittingSupport.Value.IsInFineTuning;
            pediatricClient = clinicalDataManager.Value.GetPediatricClient(FittingSupport.Value.SessionId);

            // With no client, or with no pediatric age group, the flag is cleared whatever the
            // preference said.
            if (pediatricClient == null || !hasPediatricAge)
            {
                openPediatricSettings = false;
                return;
            }

            // OR keeps a true preference value. For example, with the flag false, it becomes true
            // outside fine tuning and stays false during fine tuning.
            openPediatricSettings |= isFittingStart;
        }

        private void ExecuteOpenPediatricSettingsIfAllowed(object obj)
        {
            if (openPediatricSettings)
            {
                // The flag is cleared before the modal is shown, so a repeated call does not open
                // the dialog again.
                openPediatricSettings = false;
                ShowPediatricSettingsDialog();
            }
        }

        private bool IsAvailablePediatricPanel()
        {
            return IsAvailable("MenuAndToolBar.PediatricPanel") && isPediatricModeActive && hasPediatricAge;
        }

        private bool CanExecutePediatricPanel()
        {
            // At least one instrument must be selected, on either side.
            return CanExecute("MenuAndToolBar.PediatricPanel")
                && !IsCurrentViewBusy
                   && (SelectionSupport.Value.HasRightInstrument || SelectionSupport.Value.HasLeftInstrument);
        }

        private void ExecutePediatricPanel()
        {
            // Opening the panel by hand also consumes the automatic-open flag, so an automatic
            // open will not follow it.
            openPediatricSettings = false;
            RefreshCommands();
            ShowPediatricSettingsDialog();
        }

        private void OnPediatricFittingModeEntered(PediatricFittingModeEnterEvent obj)
        {
            pediatricClient = clinicalDataManager.Value.GetPediatricClient(FittingSupport.Value.SessionId);
            // Pediatric mode counts as active only when a pediatric client exists for the session.
            isPediatricModeActive = pediatricClient != null;
            RefreshCommands();
        }

        private void OnPediatricFittingModeLeft(PediatricFittingModeLeftEvent obj)
        {
            isPediatricModeActive = false;
            RefreshCommands();
        }

        private bool CanExecuteColoringBooks()
        {
            return CanExecute("MenuAndToolBar.ColoringBooks") && !IsCurrentViewBusy;
        }

        private bool IsAvailableColoringBooks()
        {
            // The coloring-book command is offered only while pediatric mode is active; unlike the
            // panel, it does not depend on the age group.
            return IsAvailable("MenuAndToolBar.ColoringBooks") && isPediatricModeActive;
        }
        private void ExecuteColoringBooks()
        {
            viewController.Value.ActivateView("ColoringBookPrintView");
        }
    }
}
