/*
 * Shows the replacement instruments found during detection and lets the user either continue to
 * connect them or run detection again. Configure supplies the external update and demo-flex
 * commands together with the current selection. AddCommands puts those commands into Commands, and
 * CleanupAfterClosing takes them out again. Continue is enabled only for a usable selection with
 * no warnings and no beeping. Executing it records per-side communication channels, publishes a
 * warnings-checked event, calls the continue callback and then starts the
 * "ConnectToDetectedInstruments" command if one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.Selection.Notifications;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.GenieViews.Connection.Connection;
using Galmeria.Phoenix.GenieViews.Detection;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    /// <summary>
    /// Registered with IsSingleton = false, so every step gets its own commands and selection.
    /// </summary>
    [Export(new[] { typeof(ReplacementStepViewModel), typeof(IReplacementStepViewModel) }, IsSingleton = false)]
    public class ReplacementStepViewModel : PhoenixViewModelBase, IReplacementStepViewModel
    {
        private readonly Action continueCallback;
        private readonly IDetectConnectUsageLogger detectConnectUsageLogger;
        private readonly IDetectManager detectManager;
        private readonly IConnectManager connectManager;
        private readonly IBeepService beepService;
        private readonly ISelectionSupport selectionSupport;
        private readonly IDetectConnectCommandWrapper detectConnectCommandWrapper;
        private readonly IKnowDetectedInstruments knowDetectedInstruments;
        private readonly IKnowReplacementInstruments knowReplacementInstruments;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;

        // Set by Configure, and also added to and removed from Commands by this step.
        private IUICommand updateCommand;
        private IUICommand demoFlexCommand;
        // Created in AddCommands, and its preferred flag is updated by IsContinueAvailable.
        private IUICommand continueCommand;
        // Set by Configure. CanExecuteContinue scans it for warning statuses.
        private ObservableSideable<IInstrumentData> currentSelection;

        public bool CanCancel => true;

        public bool CanPreviewSelectedInstruments => true;

        public bool DisplaySelectedInstrumentDetails => true;

        public bool CanChangeFittingLevel => true;
        // Stays null until Initialize calls InitializeCanChangeSelection.
        public ReadOnlySideable<bool> CanChangeSelection { get; private set; }
        public bool CanDisplayNotifications => true;
        public bool ShallUpdateDemoFlexUpdateButtonDescription => true;

        public string FooterLabel => null;

        public override string HelpId => "Help.7_Detection";

        // Points to the same collection as knowReplacementInstruments.ReplacementInstruments, so
        // ExecuteContinue and CanExecuteContinue read the replacement list directly.
        public IReadOnlyNotifiableObservableCollection<InstrumentData> Instruments { get; }
        // Computed once in Initialize and not refreshed when the collections change later.
        public bool IsMoreDetectedThanReplacementInstruments { get; private set; }

        // Fixed set of status and warning message keys that this step allows to be displayed.
        public IReadOnlyCollection<string> NotificationsFilter { get; } = new[]
        {
            "String.ConnectDetect.Status.BatteryTooLowForFitting",
            "String.ConnectDetect.Status.DifferentFamilyGroupThanSelected",
            "String.ConnectDetect.Status.DifferentPricePointThanSelected",
            "String.ConnectDetect.CorruptedData.Message",
            "String.ConnectDetect.InUpdateProcess.Message",
            "String.ConnectDetect.IsNewerThanSupported.Message",
            "String.ConnectDetect.InstrumentNotAvailableInRemoteAssistanceMode.Message",
            "String.ConnectDetect.Status.CustomStyleInvalidAcoustics",
            "String.ConnectDetect.Status.DifferentSerialNumber",
            "String.ConnectDetect.Status.WrongSide",
            "String.ConnectDetect.Status.WrongSide.NotResolvable",
            "String.ConnectDetect.Message.MissingSide.Simulated",
            "String.ConnectDetect.Message.MissingSideWithOtherHavingDifferentFittingLevel",
            "String.InstrumentSelection.Warning.ChildSafety",
            "String.InstrumentSelection.Warning.ChildSafetyBuiltInTamperResistant",
            "String.InstrumentSelection.Warning.HighPowerInstruments",
            "String.InstrumentSelection.Warning.Earmould",
            "String.ConnectDetect.Status.SmartSpeakerModule.WireLengthDifferent.Format(PreviousWireLength)",
            "String.ConnectDetect.Warning.ReceiverSideInstrumentIssueKey",
            "String.ConnectDetect.SmartSpeakerModule.FittedSideDifferentThanSSMSide.Format(FittedSide.SSMSide)",
            "String.ConnectDetect.Status.SmartSpeakerModule.DataMisalignmentBlocking",
            "String.ConnectDetect.Status.SmartSpeakerModule.InternalFittingLevelMisalignment.Format(PreviousFittingLevel)",
            "String.ConnectDetect.Status.SmartSpeakerModule.SessionFittingLevelMisalignment.Format(PreviousFittingLevel)",
        };

        [ImportingConstructor]
        public ReplacementStepViewModel(
            Action continueCallback,
            DetectConnectUsageLogger.Factory detectConnectUsageLoggerFactory,
            IKnowDetectedInstruments knowDetectedInstruments,
            IKnowReplacementInstruments knowReplacementInstruments,
            IDetectManager detectManager,
            IConnectManager connectManager,
            IBeepService beepService,
            ISelectionSupport selectionSupport,
            IDetectConnectCommandWrapper detectConnectCommandWrapper,
            Lazy<IClinicalDataManager> clinicalDataManager,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            // The logger is labelled with the one-window view name, and every click and display
            // event from this step is logged under it.
            this.detectConnectUsageLogger = detectConnectUsageLoggerFactory("DetectConnectOneWindowView");
            this.knowDetectedInstruments = knowDetectedInstruments;
            this.knowReplacementInstruments = knowReplacementInstruments;
            this.detectManager = detectManager;
            this.connectManager = connectManager;
            this.beepService = beepService;
            this.selectionSupport = selectionSupport;
            this.clinicalDataManager = clinicalDataManager;
            this.detectConnectCommandWrapper = detectConnectCommandWrapper;
            this.continueCallback = continueCallback;

            Instruments = knowReplacementInstruments.ReplacementInstruments;
        }

        public override void Initialize()
        {
            base.Initialize();

            InitializeCanChangeSelection();

            // For example, 2 detected and 1 replacement instrument gives true, while 2 and 2 gives
            // false.
            var detectedInstrumentsCount = knowDetectedInstruments.DetectedInstruments.Count;
            var replacementInstrumentsCount = knowReplacementInstruments.ReplacementInstruments.Count;
            IsMoreDetectedThanReplacementInstruments =
                detectedInstrumentsCount > replacementInstrumentsCount;

            detectConnectUsageLogger.LogDetectedInstrumentsDisplayed();
            // Logs a notifications display with an empty status list and a null second argument.
            detectConnectUsageLogger.LogNotificationsDisplayed(Enumerable.Empty<ConnectDetectStatus>(), null);
        }

        public void Configure(
            ObservableSideable<IInstrumentData> selection,
            IUICommand updateCommand,
            IUICommand demoFlexCommand)
        {
            // Only stores the references here. The commands join Commands when AddCommands runs.
            this.currentSelection = selection;
            this.updateCommand = updateCommand;
            this.demoFlexCommand = demoFlexCommand;
        }

        public override void CleanupAfterClosing()
        {
            // Takes the externally supplied commands out of this step's collection before the base
            // cleanup runs.
            Commands.Remove(updateCommand);
            Commands.Remove(demoFlexCommand);

            base.CleanupAfterClosing();
        }
        
        protected override void AddCommands()
        {
            base.AddCommands();

            // Commands are added in this order: update, demo-flex, Continue, then Detect.
            Commands.Add(updateCommand);

            Commands.Add(demoFlexCommand);

            // Besides execute and can-execute, Continue has an availability delegate, which also
            // updates its preferred flag.
            continueCommand = new UICommand(ExecuteContinue, CanExecuteContinue, IsContinueAvailable)
            {
                Id = "Continue",
                LabelKey = "String.ConnectDetect.Continue.Label",
                IsPreferred = true
            };
            Commands.Add(continueCommand);

            var detectAgainCommand = new UICommand(ExecuteDetectAgain, CanExecuteDetectAgain)
            {
                Id = "Detect",
                LabelKey = "String.ConnectDetect.DetectAgain.Label"
            };
            Commands.Add(detectAgainCommand);
        }

        private void ExecuteContinue()
        {
            detectConnectUsageLogger.LogButtonClicked("Continue");

            // Holds the communication channel of the selected instrument on each side. A side with
            // no selected instrument stays null.
            var selectedInstruments = new Sideable<string>
            {
                Left = Instruments.GetSelectedInstrument(StrictSide.Left)?.CommunicationChannel,
                Right = Instruments.GetSelectedInstrument(StrictSide.Right)?.CommunicationChannel,
            };

            var currentInstruments = new Sideable<InstrumentKey>
            {
                Left = Instruments.GetSelectedInstrument(StrictSide.Left)?.InstrumentKey,
                Right = Instruments.GetSelectedInstrument(StrictSide.Right)?.InstrumentKey,
            };

            // The event is published before the communication channel is set and before the
            // callback runs.
            PublishEvent(new NotifyWarningsHaveBeenCheckedEvent
            {
                CurrentInstruments = currentInstruments,
                AgeInMonths = clinicalDataManager.Value.GetClientAgeInMonths(ActiveFittingSessionId)
            });

            // The order is: set the selected channels, advance the flow, clear the auto-connect
            // recommendation, then start the connect command.
            detectManager.SetCommunicationChannel(ActiveFittingSessionId, selectedInstruments);
            continueCallback();
            connectManager.ClearAutoConnectRecommended(ActiveFittingSessionId);
            // If no command with this id is found, nothing is executed.
            GetCommand("ConnectToDetectedInstruments")?.Execute(null);
        }

        private bool CanExecuteContinue()
        {
            // Materialized once because the condition below enumerates the selection twice.
            var selectedInstruments = Instruments.GetSelectedInstruments()
                .ToArray();
            // All four conditions must hold: at least one instrument is selected, every present
            // selected instrument passes CanBeContinuedWith (absent ones are not checked), no
            // instrument in currentSelection has a Warning status, and no beep is playing.
            var continueEnabled = selectedInstruments.Any()
                                  && selectedInstruments.Where(instrument => instrument.IsPresent)
                                      .All(CanBeContinuedWith)
                                  && !currentSelection.Any(
                                      hi => hi.StatusList.Any(w => w.StatusType == ConnectDetectStatusType.Warning))
                                  && !beepService.IsBeeping();
            return continueEnabled;

            // An instrument qualifies only if its data is not corrupted, it has no conflicts, it
            // is supported and it is not being updated.
            bool CanBeContinuedWith(IInstrumentData instrument)
            {
                return !instrument.HasCorruptedData && !instrument.HasConflicts && instrument.IsSupported
                    && !instrument.IsInUpdateProcess;
            }
        }
        
        private bool IsContinueAvailable()
        {
            // True if either the update or the demo-flex command is currently preferred; a missing
            // command counts as not preferred.
            var isAnyUpdateFlexCommandAvailable = (updateCommand?.IsPreferred ?? false)
                                                  || (demoFlexCommand?.IsPreferred ?? false);
            if (continueCommand != null)
            {
                // Continue is preferred only when neither of the other two is. For example, if
                // updateCommand.IsPreferred is true, Continue loses its preferred flag.
                continueCommand.IsPreferred = !isAnyUpdateFlexCommandAvailable;
            }
            // Always returns true, so Continue is always available; this method is used for its
            // side effect on IsPreferred.
            return true;
        }

        private void ExecuteDetectAgain()
        {
            detectConnectUsageLogger.LogButtonClicked("Detect");
            // The detected list is cleared before the retry so that the new detection starts from
            // an empty list.
            knowDetectedInstruments.ClearDetectedInstruments();
            detectConnectCommandWrapper.ExecuteRetry();
        }

        private bool CanExecuteDetectAgain()
        {
            // Detect Again is disabled while the view model is busy.
            return !IsBusy();
        }

        private void InitializeCanChangeSelection()
        {
            var selection = selectionSupport.Instruments;
            // A side can be changed only if selectionSupport holds an instrument for it. For
            // example, with only a left instrument the result is (true, false).
            CanChangeSelection = new ReadOnlySideable<bool>(selection.Left != null, selection.Right != null);
        }

        // Exposes the inherited Commands collection through the step interface.
        UICollection<IUICommand> IOneWindowStepViewModel.Commands => Commands;

        // Lets callers create the step by passing only the continue callback.
        [ImportingFactory]
        public delegate IReplacementStepViewModel Factory(Action continueCallback);
    }
}
