/*
 * Runs a three-step transfer-settings wizard: it loads the three step panels by name, opens on the
 * intro step or the transfer step depending on a stored preference, and builds commands whose
 * enabled and visible predicates depend on the selected panel's name. Those predicates also depend
 * on the isTransferInProgress flag and on the step 2 view model's acoustics calculation.
 * Initialize locks the office host, registers the instrument conflict handler and gives every step
 * the shared state; CloseWizard unlocks the host and CleanupAfterClosing unregisters the handler.
 * The flag is set to true when a transfer starts, and TransferSettingsStateChangedEvent sets it
 * back to false once the state is no longer InProcess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// using Prism.Commands;
using Prism.Regions;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Behaviours;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration;
using Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration.ReportPreview;
using Galmeria.Phoenix.GenieViews.Preferences;
using Galmeria.Phoenix.GenieViews.TransferSettingsStep2;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.TransferSettingWizard
{
    /// <summary>
    /// Not a singleton, so each import gets its own wizard with its own flag, report cache and step
    /// 2 reference.
    /// </summary>
    [Export(typeof(TransferSettingsWizardViewModel), IsSingleton = false)]
    public class TransferSettingsWizardViewModel : ViewCollectionViewModelBase, ICommandsMapper
    {
        /// <summary>
        /// Key looked up in the caller's object action map by MapCommandsWithUserDefinedActions;
        /// the cancel action found under it is attached to CancelCommand.
        /// </summary>
        public const string CancelCommandId = "CancelTransfer";
        public const string TransferDoneCommandId = "TransferDone";
        public const string TransferFinishCommandId = "TransferFinish";
        /// <summary>
        /// Both the id of RunTransferCommand and the key whose mapped action becomes step 2's
        /// ResolveConflictAction.
        /// </summary>
        public const string TransferCommandId = "TransferCommand";
        public const string TransferReportCommandId = "AdditionalOption";

        /// <summary>
        /// Written only by ChangeButtonsState; while true, the back, run and cancel commands are
        /// disabled on step 2.
        /// </summary>
        private bool isTransferInProgress;
        /// <summary>
        /// Cached in Initialize and read by AddCommands for labels, the preferred flags and which
        /// command list is exposed, so it is set ahead of base.Initialize.
        /// </summary>
        private bool genieNewFrontEndEnabled;

        private readonly TransferSettingsWizardSharedState sharedState;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IPdfTaskGenerator> pdfGenerator;
        /// <summary>
        /// Null until Initialize finds the single step 2 view model, so
        /// IsAcousticsCalculationInProgress and the predicates that read it need Initialize to have
        /// run.
        /// </summary>
        private TransferSettingsStep2ViewModel transferSettingsStep2ViewModel;
        /// <summary>
        /// Built on the first report request and reused, so later requests reuse the same
        /// generation task.
        /// </summary>
        private ReportPreviewParameters pdfParametersCache;
        private readonly Lazy<IKnowDetectedInstruments> knowDetectedInstruments;
        private readonly Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler;

        public const string TransferSettingsStep1Name = "TransferSettingsStep1View";
        public const string TransferSettingsStep2Name = "TransferSettingsStep2View";
        public const string TransferSettingsStep3Name = "TransferSettingsStep3View";

        /// <summary>
        /// The order matters: SelectDefaultPanel picks Panels by index 0 or 1, and
        /// IsLastStepOfWizard compares against the last entry.
        /// </summary>
        private readonly string[] allWizardSteps = { TransferSettingsStep1Name, TransferSettingsStep2Name, TransferSettingsStep3Name };

        private bool IsAcousticsCalculationInProgress => transferSettingsStep2ViewModel.IsAcousticsCalculationInProgress;

        [ImportingConstructor]
        public TransferSettingsWizardViewModel(Lazy<IViewFactoryCatalog> viewFactoryCatalog,
                                                TransferSettingsWizardSharedState sharedState,
                                                Lazy<IPreferenceManager> preferenceManager,
                                                Lazy<IConfirmationService> confirmationService,
                                                Lazy<IPdfTaskGenerator> pdfGenerator,
                                                Lazy<IConnectManager> connectManager,
                                                Lazy<IKnowDetectedInstruments> knowDetectedInstruments,
                                                Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler,
                                                IViewModelSupport viewModelSupport)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            // Every step view model receives this object in Initialize, so it cannot be missing.
            if (sharedState == null)
            {
                throw new ArgumentNullException(nameof(sharedState));
            }

            this.sharedState = sharedState;
            this.preferenceManager = preferenceManager;
            this.confirmationService = confirmationService;
            this.pdfGenerator = pdfGenerator;
            this.connectManager = connectManager;
            this.knowDetectedInstruments = knowDetectedInstruments;
            this.nonMatchingInstrumentsConnectionConflictHandler = nonMatchingInstrumentsConnectionConflictHandler;
        }

        /// <summary>
        /// Must be set before Initialize. When false, the conflict handler is seeded with the
        /// currently selected instruments. The value is also passed on to step 2 as
        /// ShouldControlTransferSettingsTargetSession.
        /// </summary>
        public bool IsWizardTriggeredFromTools { get; set; }

        public override void Initialize()
        {
            genieNewFrontEndEnabled = IsFeatureEnabled(FeatureName.GenieNewFrontEnd);
            base.Initialize();
            // The handler is registered and switched to session-data resolution here;
            // CleanupAfterClosing undoes both, in reverse order.
            nonMatchingInstrumentsConnectionConflictHandler.Value.Register();
            nonMatchingInstrumentsConnectionConflictHandler.Value.UseSessionDataConflictResolution = true;

            if (!IsWizardTriggeredFromTools)
            {
                var instruments = new Sideable<InstrumentKey>();
                var alldetectedInstruments = knowDetectedInstruments.Value.DetectedInstruments;
                // A side with no selected instrument gets a null key through the null-conditional
                // access instead of failing.
                StrictSides.Both.ForEach(side => { instruments.Assign(side, alldetectedInstruments.GetSelectedInstrument(side)?.InstrumentKey); });
                nonMatchingInstrumentsConnectionConflictHandler.Value.SetupInitialInstruments(instruments);
            }

            AssignSharedStateToAllWizardSteps();
            // Single throws unless exactly one panel carries a TransferSettingsStep2ViewModel.
            transferSettingsStep2ViewModel = Panels.Select(x => x.ViewModel).OfType<TransferSettingsStep2ViewModel>().Single();
            transferSettingsStep2ViewModel.ShouldControlTransferSettingsTargetSession = IsWizardTriggeredFromTools;
            // Starts with the flag true, so back, run and cancel stay disabled on step 2 until a
            // state event reports a state other than InProcess.
            ChangeButtonsState(true);
            // Paired with the Unlock that CloseWizard publishes.
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Lock });
        }

        public override void CleanupAfterClosing()
        {
            nonMatchingInstrumentsConnectionConflictHandler.Value.UseSessionDataConflictResolution = false;
            nonMatchingInstrumentsConnectionConflictHandler.Value.Unregister();
            base.CleanupAfterClosing();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
        }

        /// <summary>
        /// Closes without asking for confirmation and always reports success.
        /// </summary>
        public override bool TryClose()
        {
            CloseWizard();
            return true;
        }

        protected override void SelectDefaultPanel()
        {
            // A true suppression preference skips the intro: Panels[1], the step 2 view, is
            // selected; otherwise Panels[0], the intro, opens.
            var isOutdated = preferenceManager.Value.GetPreference<bool>(TransferSettingsPreferencePaths.SuppressIntroductionPath);
            SelectedPanel = Panels[isOutdated ? 1 : 0];
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Visible on step 2, but enabled only when no transfer or acoustics calculation is
            // running.
            GoBackToSetupStepCommand = new UICommand(GoBackToSetupStep, CanGoBackToSetupStep, IsReturnToSetupStepAvailable)
            {
                Id = "GoBackToSetupStep",
                LabelKey = genieNewFrontEndEnabled ? "String.ZENTATRA.TransferSettingsDialog.BackToIntroCommandLabel" : "String.TransferSettingsDialog.BackToIntroCommandLabel"
            };

            GoToTransferStepCommand =
                new UICommand(GoToTransferStep, CanGoToTransferStep, CanGoToTransferStep)
                {
                    Id = "GoToTransferStep",
                    LabelKey = genieNewFrontEndEnabled ? "String.ZENTATRA.TransferSettingsDialog.NextCommandLabel" : "String.TransferSettingsDialog.NextCommandLabel",
                    IsPreferred = IsFeatureEnabled(FeatureName.GenieNewFrontEnd)
                };

            RunTransferCommand = new UICommand(RunTransfer, CanRunTransfer, IsTransferAvailable)
            {
                Id = TransferCommandId,
                LabelKey = genieNewFrontEndEnabled ? "String.ZENTATRA.TransferSettingsDialog.TransferCommandLabel" : "String.TransferSettingsDialog.TransferCommandLabel",
                IsPreferred = IsFeatureEnabled(FeatureName.GenieNewFrontEnd)
            };
            // Only the run command is registered through RegisterCommand; the others are exposed
            // through the Commands list or as properties.
            RegisterCommand(RunTransferCommand);

            // Hidden on the last step with the old front end; with the new front end it is always
            // visible.
            CancelCommand = new UICommand(CloseWizard, CanCancel, () => !IsLastStepOfWizard || genieNewFrontEndEnabled)
            {
                Id = CancelCommandId,
                LabelKey = "String.Common.Command.Cancel.Label"
            };

            // Done and the report command are both enabled and shown only on step 3. Done closes
            // the same way Cancel does.
            DoneCommand = new UICommand(CloseWizard, () => IsLastStepOfWizard, () => IsLastStepOfWizard)
            {
                Id = TransferFinishCommandId,
                LabelKey = genieNewFrontEndEnabled ? "String.ZENTATRA.TransferSettingsDialog.FinishCommandLabel" : "String.TransferSettingsDialog.FinishCommandLabel",
                IsPreferred = genieNewFrontEndEnabled
            };

            if (genieNewFrontEndEnabled)
            {
                ShowHelpCommand = new UICommand(ExecuteShowHelp, CanExecuteShowHelp)
                {
                    Id = "MenuAndToolBar.ContextHelp",
                    GraphicKey = "MenuAndToolBar.ContextHelp",
                    LabelKey = "String.TransferSettingsDialog.HelpCommandLabel"
                };
            }
            else
            {
                // In the old front end, help is offered only on the intro step, and it shares the
                // intro step's predicate.
                ShowHelpCommand = new UICommand(ExecuteShowHelp, CanGoToTransferStep, CanGoToTransferStep)
                {
                    Id = "MenuAndToolBar.ContextHelp",
                    GraphicKey = "MenuAndToolBar.ContextHelp",
                    LabelKey = "String.TransferSettingsDialog.HelpCommandLabel"
                };
            }

            ShowTransferReportCommand = new UICommand(ExecuteShowReport, () => IsLastStepOfWizard, () => IsLastStepOfWizard)
            {
                Id = TransferReportCommandId,
                LabelKey = genieNewFrontEndEnabled ? "String.ZENTATRA.TransferSettingsDialog.ReportCommandLabel" : "String.TransferSettingsDialog.ReportCommandLabel",
                GraphicKey = genieNewFrontEndEnabled ? "Icon.Print" : null
            };

            // IsChecked is seeded from the stored preference; executing the command writes the
            // current IsChecked back to that preference.
            SuppressIntroductionCommand = new UICommand(SuppressIntroduction, CanGoToTransferStep, CanGoToTransferStep)
            {
                Id = "SuppressStep",
                LabelKey = genieNewFrontEndEnabled ? "String.ZENTATRA.TransferSettingsDialog.SkipIntro" : "String.TransferSettingsDialog.SkipIntro",
                IsChecked = preferenceManager.Value.GetPreference<bool>(TransferSettingsPreferencePaths.SuppressIntroductionPath)
            };

            if (genieNewFrontEndEnabled)
            {
                Commands.AddRange(new IUICommand[]
                {
                    GoBackToSetupStepCommand, GoToTransferStepCommand, DoneCommand, SuppressIntroductionCommand, ShowTransferReportCommand, RunTransferCommand
                });
                return;
            }

            // The old front end exposes only Cancel and Run here; the back, next, done, suppress
            // and report commands stay reachable through their properties.
            Commands.AddRange(new IUICommand[]
            {
                CancelCommand, RunTransferCommand
            });
        }

        protected override void RegisterConditions()
        {
            base.RegisterConditions();
            RegisterCondition("IsTransferSettingsActive", _ => true);
        }

        protected override IList<PhoenixViewBase> LoadPanels()
        {
            return LoadPanelsByName(allWizardSteps, null);
        }

        /// <summary>
        /// True only while the step 3 panel is selected; it is false when no panel is selected.
        /// </summary>
        private bool IsLastStepOfWizard => SelectedPanel?.Name == allWizardSteps.Last();
        public IUICommand GoBackToSetupStepCommand { get; private set; }
        public IUICommand GoToTransferStepCommand { get; private set; }
        public IUICommand RunTransferCommand { get; private set; }
        public IUICommand CancelCommand { get; private set; }
        public IUICommand DoneCommand { get; private set; }
        public IUICommand ShowHelpCommand { get; private set; }
        public IUICommand ShowTransferReportCommand { get; private set; }
        public IUICommand SuppressIntroductionCommand { get; private set; }
        public override string HelpId => "Help.31A_MenuTools_TransferSettings";

        /// <summary>
        /// The old wizard's panes, one a step: the selected panel while it is that step, else null, so one step shows at a
        /// time.
        /// </summary>
        public PhoenixViewBase TransferSettingsWizardView => SelectedStep(TransferSettingsStep1Name);
        public PhoenixViewBase TransferMatchFittingWizardView => SelectedStep(TransferSettingsStep2Name);
        public PhoenixViewBase NextStepWizardView => SelectedStep(TransferSettingsStep3Name);

        /// <summary>
        /// The wizard's size: its selected step's (NaN, the size of the content, where the step or the selection sets none).
        /// </summary>
        public double Width => SelectedPanel?.Width ?? double.NaN;
        public double Height => SelectedPanel?.Height ?? double.NaN;

        /// <summary>
        /// Returns the selected panel only when its name matches, else null; for example, on step
        /// 2, SelectedStep(Step1 name) returns null.
        /// </summary>
        private PhoenixViewBase SelectedStep(string name) => SelectedPanel?.Name == name ? SelectedPanel : null;

        protected override void OnSelectedPanelChanged()
        {
            base.OnSelectedPanelChanged();
            // These five values are all derived from SelectedPanel, so bindings are told to
            // re-read them on every panel change.
            new[] { nameof(TransferSettingsWizardView), nameof(TransferMatchFittingWizardView), nameof(NextStepWizardView), nameof(Width), nameof(Height) }
                .ForEach(name => RaisePropertyChanged(name));
        }

        private void OnTransferSettingsStateChanged(TransferSettingsStateChangedEvent e)
        {
            // InProcess keeps the flag set; any other state clears it and refreshes the commands.
            ChangeButtonsState(e.State == TransferSettingsState.InProcess);
        }

        private void AssignSharedStateToAllWizardSteps()
        {
            // Only view models deriving from TransferSettingsStepViewModelBase receive the shared
            // state; other panels are skipped.
            foreach (var step in Panels.Select(x => x.ViewModel).OfType<TransferSettingsStepViewModelBase>())
            {
                step.SharedWizardState = sharedState;
            }
        }

        private void ExecuteShowHelp()
        {
            // Hands the same id as HelpId to the shared OpenHelp command.
            GetCommand("OpenHelp").Execute("Help.31A_MenuTools_TransferSettings");
        }

        private bool CanExecuteShowHelp()
        {
            return GetCommand("OpenHelp").CanExecute("Help.31A_MenuTools_TransferSettings");
        }

        private void ExecuteShowReport()
        {
            if (pdfParametersCache == null)
            {
                pdfParametersCache = new ReportPreviewParameters
                {
                    GenerationTask = pdfGenerator.Value.CreateGenerationTask(PrintoutId.ClientReportTransferSettings)
                };
            }

            ExecuteCommand("OpenReportsPreviewDialog", pdfParametersCache);
        }

        private bool CanGoBackToSetupStep()
        {
            // Same rule as CanRunTransfer: step 2 selected, no transfer running and no acoustics
            // calculation running.
            return SelectedPanel?.Name == TransferSettingsStep2Name && !isTransferInProgress && !IsAcousticsCalculationInProgress;
        }

        private bool IsReturnToSetupStepAvailable()
        {
            return SelectedPanel?.Name == TransferSettingsStep2Name;
        }

        private bool CanRunTransfer()
        {
            return SelectedPanel?.Name == TransferSettingsStep2Name && !isTransferInProgress && !IsAcousticsCalculationInProgress;
        }

        private bool CanCancel()
        {
            // Cancel is allowed with no selection, on the intro step, or on an idle step 2; on
            // step 3 it is disabled, and Done is used instead.
            return SelectedPanel == null || SelectedPanel?.Name == TransferSettingsStep1Name ||
                   (SelectedPanel?.Name == TransferSettingsStep2Name && !isTransferInProgress && !IsAcousticsCalculationInProgress);
        }

        private bool IsTransferAvailable()
        {
            return SelectedPanel?.Name == TransferSettingsStep2Name;
        }

        private bool CanGoToTransferStep()
        {
            return SelectedPanel?.Name == TransferSettingsStep1Name;
        }

        private void GoBackToSetupStep()
        {
            SelectPanelByName(TransferSettingsStep1Name);
        }

        private void ChangeButtonsState(bool isTransferInProgress)
        {
            this.isTransferInProgress = isTransferInProgress;

            // The GoBackToSetupStepCommand is missing from Commands when the new front end is off,
            // so it is refreshed by hand. Run and Cancel are also refreshed directly, whichever
            // list holds them.
            Commands.ForEach(x => x.Refresh());
            GoBackToSetupStepCommand.Refresh();
            RunTransferCommand.Refresh();
            CancelCommand.Refresh();
        }

        private void GoToTransferStep()
        {
            SelectPanelByName(TransferSettingsStep2Name);
        }

        private void RunTransfer()
        {
            // Disables the step 2 commands before applying; they are enabled again only by a state
            // event that is not InProcess.
            ChangeButtonsState(true);

            // The warning appears only with the old front end, and only when the fitting session's
            // connect info shows a side as Decapitated or Disconnected. Its single "Ok" choice has
            // no action.
            if (ShouldRemovalWarningBeShown() && genieNewFrontEndEnabled == false)
            {
                confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, Action>
                    {
                        { "Ok", null }
                    },
                    "String.TransferSettingsStartDialog.HIInUsersEar.Warning.Title",
                    "String.TransferSettingsStartDialog.HIInUsersEar.Warning.Content",
                    Severity.Warning);
            }

            // Settings are applied before step 3 is selected, so the final step opens after the
            // apply command has run.
            GetCommand("ApplyTransferSettings").Execute(null);
            SelectPanelByName(TransferSettingsStep3Name);
        }

        private void CloseWizard()
        {
            // Only TabPanelViewBase panels are visited; their view models are flagged as closing
            // before the dialog result is set.
            foreach (var wizardStep in Panels.OfType<TabPanelViewBase>())
            {
                if (wizardStep.ViewModel is IIsClosingAware viewModel)
                {
                    viewModel.IsClosing = true;
                }
            }
            // Cancel, Done and TryClose all close with a false dialog result.
            DialogResult = false;
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Unlock });
        }

        public void MapCommandsWithUserDefinedActions(IDictionary<string, Action> actionsMapping, IDictionary<string, Action<object>> objectActionMappings, IDictionary<string, Func<bool>> canExecutes = null)
        {
            if (objectActionMappings == null)
            {
                throw new ArgumentNullException(nameof(objectActionMappings));
            }

            // A missing cancel or transfer key makes the dictionary lookup throw. The cancel
            // action is wrapped to receive null and keeps CanCancel as its guard.
            var cancelCommandAction = objectActionMappings[CancelCommandId];
            var transferCommandAction = objectActionMappings[TransferCommandId];
            ((UICommand)CancelCommand).RegisterAction(() => { cancelCommandAction(null); }, CanCancel);

            // The step 2 view type depends on the front-end flag, so the matching type is searched
            // for; Single throws if it is absent.
            if (IsFeatureEnabled(FeatureName.GenieNewFrontEnd))
            {
                ((TransferSettingsStep2ViewModel)Panels.OfType<TransferSettingsStep2View>().Single().ViewModel).ResolveConflictAction = transferCommandAction;
            }
            else
            {
                ((TransferSettingsStep2ViewModel)Panels.OfType<TransferSettingsStep2OldView>().Single().ViewModel).ResolveConflictAction = transferCommandAction;
            }
        }

        private void SuppressIntroduction()
        {
            preferenceManager.Value.SetPreference(TransferSettingsPreferencePaths.SuppressIntroductionPath, SuppressIntroductionCommand.IsChecked);
        }

        private bool ShouldRemovalWarningBeShown()
        {
            bool isCapable(Sideable<ConnectInfo> input)
            {
                // Example: a Left side that is Connected and a Right side that is Disconnected
                // gives a non-empty intersection, so the method returns true. Null connect info
                // returns false.
                var incapableStatuses = new InstrumentConnectionStatus?[] { InstrumentConnectionStatus.Decapitated, InstrumentConnectionStatus.Disconnected };

                return input != null && incapableStatuses.Intersect(new[] { input.Left?.ConnectionStatus, input.Right?.ConnectionStatus }).Any();
            }

            return isCapable(connectManager.Value.GetConnectInfo(ActiveFittingSessionId));
        }
    }
}
