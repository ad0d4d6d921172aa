/*
 * View model for the acoustics drop-down panel that keeps all behaviour of AcousticsViewModel and
 * adds two things. AddCommands extends the base command set with a separate DetectConnectCommands
 * collection holding the Detect, Connect and Disconnect commands, each of which must already be
 * registered. Represcribe is overridden to ask the user through an ISettingsReprescriber. That
 * represcriber is injected here and not passed to the base class, and the confirmation can be
 * cancelled and reads its cases again after the caller's pre-represcription hook runs.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.ButtonAccess;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AcousticsPanel;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AcousticsDropDownPanel
{
    [Export(typeof(AcousticsDropDownPanelViewModel), IsSingleton = false)]
    public class AcousticsDropDownPanelViewModel : AcousticsViewModel
    {
        /// <summary>
        /// Kept apart from the base command set and filled only by AddCommands, in the order
        /// Detect, Connect, Disconnect.
        /// </summary>
        public UICollection<IUICommand> DetectConnectCommands { get; } = new UICollection<IUICommand>();

        // -------------------------------------------------------------------
        #region Constructor

        [ImportingConstructor]
        public AcousticsDropDownPanelViewModel(Lazy<IAcousticsManager> acousticsManager,
                                               Lazy<IDropDownPanelViewController> dropDownPanelViewController,
                                               Lazy<IInstrumentHazardsWarningProcessor> instrumentHazardsWarningProcessor,
                                               Lazy<ISelectionSupport> selectionSupport,
                                               Lazy<ITemporarySessionManager> temporarySessionManager,
                                               Lazy<INavigationManager> navigationManager,
                                               Lazy<IFittingSupport> fittingSupport,
                                               Lazy<IAcousticsChangeSupport> acousticsChangeSupport,
                                               IViewModelSupport viewModelSupport,
                                               Lazy<INavigationControl> navigationControl,
                                               Lazy<ISettingsReprescriber> settingsReprescriber,
                                               Lazy<IInSituWarningManager> insituWarningManager,
                                               Lazy<IUsageLoggingCommon> usageLoggingCommon,
                                               Lazy<IConnectManager> connectManager,
                                               Lazy<IConfirmationService> confirmationService,
                                               Lazy<IReprescriptionModule> represcriptionModule)
            : base(acousticsManager,
                dropDownPanelViewController,
                instrumentHazardsWarningProcessor,
                selectionSupport,
                temporarySessionManager,
                navigationManager,
                fittingSupport,
                acousticsChangeSupport,
                viewModelSupport,
                navigationControl,
                insituWarningManager,
                usageLoggingCommon,
                connectManager,
                confirmationService,
                represcriptionModule)
        {
            // Only this dependency is stored locally; being Lazy, it is not resolved until
            // Represcribe first reads Value.
            _settingsReprescriber = settingsReprescriber;
        }

        #endregion

        #region Overrides

        protected override void AddCommands()
        {
            // Base commands are added first, so if any of the three lookups below throws, the base
            // part has already run.
            base.AddCommands();
            DetectConnectCommands.Add(CreateCommand("MenuAndToolBar.Detect"));
            DetectConnectCommands.Add(CreateCommand("MenuAndToolBar.Connect"));
            DetectConnectCommands.Add(CreateCommand("MenuAndToolBar.Disconnect"));
        }

        #endregion

        /// <summary>
        /// Looks up a registered command by id and also requires it to be an IUICommand. Both a
        /// failed lookup and a command of another type end in the exception below, never in a null
        /// entry.
        /// </summary>
        private IUICommand CreateCommand(string commandName)
        {
            if (TryGetCommand(commandName, out IPhoenixCommand command) && command is IUICommand uiCommand)
            {
                return uiCommand;
            }

            throw new InvalidOperationException($"Missing command {commandName}. Command should be registered before initialization of a ViewModel.");
        }

        /// <summary>
        /// Builds a cancellable confirmation config seeded with the current cases. It wraps
        /// beforeReprescribe so the cases are read again once it has run, passes beforeKeepSettings
        /// through unchanged, and returns what the represcriber reports.
        /// </summary>
        protected override ReprescribeSettingsConfirmationResult Represcribe(Func<ReprescriptionCases> getCurrentCases,
                                                                             Func<bool> beforeReprescribe,
                                                                             Action beforeKeepSettings)
        {
            // getCurrentCases is evaluated here, so Cases starts with the state from before any
            // hook has run.
            var represcriberConfig = new ReprescribeConfirmationConfig
                                     {
                                         CanCancel = true,
                                         Cases = getCurrentCases.Invoke(),
                                     };
            // The wrapper is an Action, so the Boolean that beforeReprescribe returns is
            // discarded. Afterwards Cases on the captured config is replaced by a fresh call to
            // getCurrentCases.
            Action beforeReprescribeWithCases = () =>
            {
                beforeReprescribe.Invoke();
                represcriberConfig.Cases = getCurrentCases.Invoke();
            };
            return _settingsReprescriber.Value.AskUserForReprescription(represcriberConfig, beforeReprescribeWithCases, beforeKeepSettings);
        }

        private readonly Lazy<ISettingsReprescriber> _settingsReprescriber;
    }
}
