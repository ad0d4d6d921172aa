/*
 * View model for a detect-and-connect step that shows conflicts among the selected instruments and
 * offers Continue and Detect Again. Setup hands in the shared per-side selection, the status list
 * that belongs to neither side, the two update commands, the conflicts and the continue callback.
 * AddCommands, SubscribeToEvents and the Continue checks all read these values, so Setup has to
 * run first. A change in either collection re-raises InstrumentsCount and re-evaluates Continue.
 * Closing after neither button was used publishes an abort request and disconnects the active
 * session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Win32;
using Galmeria.Phoenix.ApplicationService.UsageLoggingServiceInterface;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicInterface.Commands; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
// using Galmeria.Phoenix.BusinessLogic.SessionManager.Constants; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
// using Galmeria.Phoenix.CommonUI.Fitting; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Selection.Notifications;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.GenieViews.Fitting.HomePage; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.GenieViews.Utils;
using IInstrumentSelectionManager = Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.IInstrumentSelectionManager;
// using NotifyChannelsChangedEvent = Galmeria.Phoenix.CommonUI.Support.Selection.Notifications.NotifyChannelsChangedEvent; // no part holds the type; the alias is not used

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;

[Export(typeof(SelectedInstrumentsConflictStepViewModel), typeof(ISelectedInstrumentsConflictStepViewModel), IsSingleton = false)]
public class SelectedInstrumentsConflictStepViewModel : PhoenixViewModelBase, ISelectedInstrumentsConflictStepViewModel, IOneWindowStepViewModel, INotifyPropertyChanged
{
    /// <summary>
    /// Per-side instrument data shared with the caller through Setup; the count and every Continue
    /// check read it.
    /// </summary>
    private ObservableSideable<IInstrumentData> selection;

    /// <summary>
    /// Statuses that belong to no side; a single Stop entry here blocks Continue.
    /// </summary>
    private ClearAwareObservableCollection<ConnectDetectStatus> sidelessStatusList;
    /// <summary>
    /// The caller owns both update commands: AddCommands adds them to Commands and cleanup removes
    /// them again, and their IsPreferred flags decide whether Continue is preferred.
    /// </summary>
    private IUICommand updateCommand;
    private IUICommand demoFlexUpdateCommand;

    private IUICommand continueCommand;
    /// <summary>
    /// Runs last in ExecuteContinue, after the warnings-checked event is published and
    /// continueExecuted is set.
    /// </summary>
    private Action continueCallback;

    private readonly Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper;
    private readonly Lazy<IKnowDetectedInstruments> knowDetectedInstruments;
    private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
    private readonly Lazy<IClinicalDataManager> clinicalDataManager;
    private readonly IDetectConnectUsageLogger detectConnectUsageLogger;

    /// <summary>
    /// Once either flag is true, CleanupAfterClosing skips the abort event and the disconnect.
    /// </summary>
    private bool continueExecuted = false;
    private bool detectAgainExecuted = false;


    public bool CanCancel => true;

    public bool CanPreviewSelectedInstruments => true;
    public bool DisplaySelectedInstrumentDetails => true;

    public bool CanChangeFittingLevel => false;
    public ReadOnlySideable<bool> CanChangeSelection { get; } = new ReadOnlySideable<bool>();

    public bool CanDisplayNotifications => true;
    public IReadOnlyCollection<string> NotificationsFilter { get; } = new[]{
        "String.ConnectDetect.CorruptedData.Message", 
        "String.ConnectDetect.Status.DifferentSerialNumber",
        "String.ConnectDetect.Message.IncompatibleInstruments",
        "String.ConnectDetect.Message.IncompatibleInstruments.NoUpdate",
        "String.ConnectDetect.InUpdateProcess.Message",
        "String.ConnectDetect.IsNewerThanSupported.Message",
        "String.ConnectDetect.InstrumentNotAvailableInRemoteAssistanceMode.Message",
        "String.ConnectDetect.Message.MissingSide.Simulated",
        "String.ConnectDetect.Status.WrongSide",
        "String.ConnectDetect.Status.WrongSide.NotResolvable",
        "String.ConnectDetect.Status.DifferentFamilyOrStyleThanSelected",
        "String.Zentatra.ConnectDetect.Status.DifferentFamilyOrStyleThanSelected",
        "String.ConnectDetect.Status.CustomStyleInvalidAcoustics" ,
        "String.InstrumentSelection.Warning.ChildSafety",
        "String.InstrumentSelection.Warning.ChildSafetyBuiltInTamperResistant",
        "String.InstrumentSelection.Warning.HighPowerInstruments",
        "String.InstrumentSelection.Warning.Earmould",
        "String.ConnectDetect.Status.LegacyFamily",
        "String.ConnectDetect.Conflict.OneInstrumentInBinauralFittingDetected.Message1",
        "String.ConnectDetect.SmartSpeakerModule.MissingState",
        "String.ConnectDetect.SmartSpeakerModule.FaultyState",
        "String.ConnectDetect.Message.MissingSide.FaultyMissingSmartSpeaker",
        "String.ConnectDetect.SmartSpeakerModule.FaultyStateOnBothSides",
        "String.ConnectDetect.SmartSpeakerModule.MissingStateOnBothSides", 
        "String.ConnectDetect.Status.SmartSpeakerModule.SessionFittingLevelMisalignment.Format(PreviousFittingLevel)",
        "String.ConnectDetect.Status.SmartSpeakerModule.InternalFittingLevelMisalignment.Format(PreviousFittingLevel)",
        "String.ConnectDetect.Message.MissingSideWithOtherHavingDifferentFittingLevel",
        "String.ConnectDetect.Status.SmartSpeakerModule.DataMisalignmentBlocking",
        "String.ConnectDetect.SmartSpeakerModule.WiredPortDifferentThanSSMSide"
    };

    public bool ShallUpdateDemoFlexUpdateButtonDescription => true;

    public string FooterLabel => null;

    public override string HelpId => "Help.7_Detection";

    /// <summary>
    /// Counts only entries with IsRealDetectedDevice; for example, left real and right not gives 1.
    /// </summary>
    public int InstrumentsCount => selection.AsEnumerable().Count(hi => hi.IsRealDetectedDevice);

    /// <summary>
    /// Null until Setup assigns the conflicts supplied by the caller.
    /// </summary>
    public ReadOnlySideable<ConnectConflictType[]> ConnectionConflicts { get; private set; }

    [ImportingConstructor]
    public SelectedInstrumentsConflictStepViewModel(
        Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper,
        Lazy<IKnowDetectedInstruments> knowDetectedInstruments,
        Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
        Lazy<IClinicalDataManager> clinicalDataManager,
        DetectConnectUsageLogger.Factory detectConnectUsageLoggerFactory,
        IViewModelSupport viewModelSupport) : base(viewModelSupport)
    {
        this.detectConnectCommandWrapper = detectConnectCommandWrapper;
        this.knowDetectedInstruments = knowDetectedInstruments;
        this.instrumentSelectionManager = instrumentSelectionManager;
        this.clinicalDataManager = clinicalDataManager;
        // The view name passed here labels every button click the logger records.
        detectConnectUsageLogger = detectConnectUsageLoggerFactory.Invoke("DetectConnectOneWindowView");
    }

    /// <summary>
    /// Only stores references and subscribes to nothing; SubscribeToEvents attaches the handlers
    /// later, so it needs these values in place.
    /// </summary>
    public void Setup(ObservableSideable<IInstrumentData> currentSelection, ClearAwareObservableCollection<ConnectDetectStatus> sidelessStatusList, IUICommand updateCommand, IUICommand demoFlexUpdateCommand, ReadOnlySideable<ConnectConflictType[]> conflicts, Action callback)
    {
        selection = currentSelection;
        continueCallback = callback;
        this.updateCommand = updateCommand;
        this.demoFlexUpdateCommand = demoFlexUpdateCommand;
        this.sidelessStatusList = sidelessStatusList;
        ConnectionConflicts = conflicts;
    }

    public override void CleanupAfterClosing()
    {
        // Publishes the abort request and disconnects only when closing happens without Continue
        // or Detect Again.
        if (!continueExecuted && !detectAgainExecuted) //Always end detect connect 1w if not done, but after pressing continue or detect again
        {
            PublishEvent(new ConnectionConflictsAbortRequestedEvent());
            detectConnectCommandWrapper.Value.ExecuteDisconnect(ActiveFittingSessionId);
        }
              
        Commands.Remove(updateCommand);
        Commands.Remove(demoFlexUpdateCommand);            
        base.CleanupAfterClosing();
    }

    protected override void AddCommands()
    {
        base.AddCommands();
        Commands.Add(updateCommand);
        Commands.Add(demoFlexUpdateCommand); 
        // Kept in a field so that CanExecuteContinue can set its IsPreferred; the handler finds it
        // through the Id "Continue".
        continueCommand = new UICommand(ExecuteContinue, CanExecuteContinue) { Id = "Continue", LabelKey = "String.ConnectDetect.Continue.Label" };
        Commands.Add(continueCommand);
        Commands.Add(new UICommand(ExecuteDetectAgain, CanExecuteDetectAgain) { Id = "Detect", LabelKey = "String.ConnectDetect.DetectAgain.Label" });
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        selection.PropertyChanged += OnSelectionPropertyChanged;
        // Both collections share one handler, so a change in either of them re-evaluates Continue.
        sidelessStatusList.PropertyChanged += OnSelectionPropertyChanged;
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        selection.PropertyChanged -= OnSelectionPropertyChanged;
        sidelessStatusList.PropertyChanged -= OnSelectionPropertyChanged;
    }

    private void ExecuteContinue()
    {
        detectConnectUsageLogger.LogButtonClicked("Continue");
        // A side with no instrument gives a null key here.
        Sideable<InstrumentKey> selectedInstruments = new Sideable<InstrumentKey> {Left = selection.Left?.InstrumentKey, Right = selection.Right?.InstrumentKey};
        Sideable<InstrumentKey> currentInstKeys = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(ActiveFittingSessionId);
        // True when the stored snapshot had instrument IDs on both sides and the new selection has
        // an ID on exactly one side. For example, a snapshot of L=A, R=B with a selection of only
        // right B gives true, while a selection with both IDs gives false.
        var switchedToHybridSession = currentInstKeys.HasBoth() 
                                      && currentInstKeys.All(x => x.InstrumentId != null) 
                                      && (selectedInstruments.Left?.InstrumentId == null 
                                          && selectedInstruments.Right?.InstrumentId != null 
                                          || selectedInstruments.Left?.InstrumentId != null 
                                          && selectedInstruments.Right?.InstrumentId == null);

        // The event carries the new keys, the hybrid flag and the client's age in months, read at
        // the moment of the click.
        PublishEvent(new NotifyWarningsHaveBeenCheckedEvent { CurrentInstruments = selectedInstruments, SwitchedToHybridSession = switchedToHybridSession, AgeInMonths = clinicalDataManager.Value.GetClientAgeInMonths(ActiveFittingSessionId) });
        // Set before the callback runs, so a close that the callback triggers does not abort and
        // disconnect.
        continueExecuted = true;
        continueCallback();
    }

    private bool CanExecuteContinue()
    {
        // Continue is allowed only when the step is not busy, at least one side is present, no
        // side status is Stop, no sideless status is Stop and no present side's smart speaker
        // status is Stop. With left present and clean, right absent and an empty sideless list,
        // the result is true, because All over an empty list is true.
        var canContinue = !IsBusy()
                          && selection.Any(hi => hi.IsPresent)
                          && !selection.Any(hi => hi.StatusList.Any(w => w.StatusType == ConnectDetectStatusType.Stop))
                          && sidelessStatusList.All(w => w.StatusType != ConnectDetectStatusType.Stop) 
                          && selection.Where(hi => hi.IsPresent).All(y => y.SmartSpeakerStatus?.StatusType != ConnectDetectStatusType.Stop);

        // The field is still null before AddCommands runs, so the preference is skipped until
        // then.
        if (continueCommand !=null)
        {
            var isUpdatePreferred = updateCommand?.IsPreferred ?? false; 
            var isDemoUpdatePreferred = demoFlexUpdateCommand?.IsPreferred ?? false;
            // Continue is preferred only when it can run and neither update command is preferred;
            // for example, canContinue true with the update command preferred gives false.
            continueCommand.IsPreferred = canContinue && !(isUpdatePreferred || isDemoUpdatePreferred);
        }
        
        return canContinue;
    }

    private void ExecuteDetectAgain()
    {
        detectConnectUsageLogger.LogButtonClicked("Detect");
        // Unlike closing, this path publishes the abort but calls no ExecuteDisconnect; control
        // passes to ExecuteRetry.
        PublishEvent(new ConnectionConflictsAbortRequestedEvent());
        knowDetectedInstruments.Value.ClearDetectedInstruments();
        // Detect Again clears the detected instruments before retrying, so the next pass does not
        // reuse stale detections; the flag is set before the retry so that a close triggered by
        // the retry does not abort and disconnect.
        detectAgainExecuted = true;
        detectConnectCommandWrapper.Value.ExecuteRetry();
    }

    private bool CanExecuteDetectAgain()
    {
        // Checks only the busy state, so Detect Again stays available while Stop statuses block
        // Continue.
        return !IsBusy();
    }

    private void OnSelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(InstrumentsCount));
        // Refresh re-runs CanExecuteContinue, which also updates the Continue button's
        // IsPreferred.
        Commands.FirstOrDefault(c => c.Id == "Continue")?.Refresh();
    }

    [ImportingFactory]
    public delegate ISelectedInstrumentsConflictStepViewModel Factory();

    /// <summary>
    /// Exposes the base Commands collection, holding the update, Continue and Detect commands,
    /// through the step interface.
    /// </summary>
    UICollection<IUICommand> IOneWindowStepViewModel.Commands => Commands;
}
