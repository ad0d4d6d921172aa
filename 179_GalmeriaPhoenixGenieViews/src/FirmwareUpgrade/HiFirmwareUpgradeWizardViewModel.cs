/*
 * Drives the instrument firmware upgrade wizard on top of HiFirmwareUpgradeViewModelBase, which
 * handles detection, updating and reconnecting. This class maps those base hooks onto wizard
 * steps: Initialize starts at GetReady, BeforeUpdate moves to Update, and a success event with
 * every side finished and none failed moves to Finish. Setting CurrentStep also sets
 * SelectedPanelIndex, and NotifyUi recomputes the footer, version and status. Per-side fitting
 * levels, images and corrupted-data flags are filled from HiInfos, from the selection, or from
 * detected data after a detection change. A lock event goes out on Initialize, and an unlock event
 * goes out on cleanup or when no connect follows the upgrade.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.FirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;
using Galmeria.Phoenix.GenieViews.InstrumentImage;
using Galmeria.Phoenix.GenieViews.Support;
using Galmeria.Phoenix.GenieViews.Utils;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
    /// <summary>
    /// IsSingleton is false, so per-wizard state such as the first-detection flag below is held on
    /// this instance.
    /// </summary>
    [Export(typeof(HiFirmwareUpgradeWizardViewModel), IsSingleton = false)]
    public class HiFirmwareUpgradeWizardViewModel : HiFirmwareUpgradeViewModelBase
    {
        private readonly Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper;
        private readonly InstrumentNameHelper instrumentNameHelper;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IInstrumentHelpers> instrumentHelpers;
        private readonly Lazy<IInstrumentImageManager> instrumentImageManager;
        private readonly Lazy<IAcousticsManager> acousticsManager;

        /// <summary>
        /// Set to true only in the non-forced path of Initialize. The next detection change then
        /// keeps the data InitializeInstrumentData took from the selection instead of overwriting
        /// it. In the forced scenario it stays false, so every detection change re-reads the
        /// detected data.
        /// </summary>
        private bool ignoreFirstDetectionStatusChanged;

        [ImportingConstructor]
        public HiFirmwareUpgradeWizardViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IViewController> viewController,
            Lazy<IStatusMessagesBuilder> statusMessagesBuilder,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            HiFirmwareInformationData.Factory hiFirmwareInformationDataFactory,
            Lazy<IInstrumentFirmwareUpgradeSupport> instrumentFirmwareUpgradeSupport,
            Lazy<IFirmwareUpgradeSupport> firmwareUpgradeSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper,
            Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
            Lazy<ISpokenNotificationDduPackageManager> spokenNotificationDduPackageManager,
            Lazy<ITimerProvider> timerProvider,
            ITelririaProgrammerManager telririaProgrammerManager,
            Lazy<IUsageLoggingCommon> usageLogger,
            Lazy<IConnectManager> connectManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IInstrumentHelpers> instrumentHelpers,
            Lazy<IInstrumentImageManager> instrumentImageManager,
            Lazy<IAcousticsManager> acousticsManager,
            [Instance(IsOptional = true)] Lazy<ILogging<HiFirmwareUpgradeViewModel>>? logging = null) : base(
              viewModelSupport,
              viewController,
              statusMessagesBuilder,
              communicationDevicesProvider,
              hiFirmwareInformationDataFactory,
              instrumentFirmwareUpgradeSupport,
              firmwareUpgradeSupport,
              selectionSupport,
              smartSpeakerModuleEventHandler,
              spokenNotificationDduPackageManager,
              timerProvider,
              telririaProgrammerManager,
              usageLogger,
              connectManager,
              logging?.Value)
        {
            this.detectConnectCommandWrapper = detectConnectCommandWrapper;
            // Built here from the support's string resolver rather than injected.
            // GetInstrumentName uses it.
            this.instrumentNameHelper = new InstrumentNameHelper(viewModelSupport.StringResolver);
            this.confirmationService = confirmationService;
            this.fittingSupport = fittingSupport;
            // Taken from viewModelSupport rather than a constructor parameter. Close passes it to
            // NoahOfficeEventLock.
            this.eventAggregator = viewModelSupport.EventAggregator;
            this.instrumentHelpers = instrumentHelpers;
            this.instrumentImageManager = instrumentImageManager;
            this.acousticsManager = acousticsManager;
            // The per-side containers are created up front so the indexer assignments in the
            // Initialize paths have a target.
            this.HiImages = new ObservableSideable<object>();
            this.PossibleFittingLevels = new ObservableSideable<List<InstrumentFeatureItem>>();
            this.FittingLevelReceiver = new ObservableSideable<InstrumentFeatureItem>();
            this.HasCorruptedData = new ObservableSideable<bool>();
        }

        public HiFirmwareUpgradeWizardStep CurrentStep
        {
            get
            {
                return this.GetBackingValue<HiFirmwareUpgradeWizardStep>(nameof(this.CurrentStep));
            }

            set
            {
                // The value is stored before UpdateWizardStep reads CurrentStep, so the panel
                // index always follows the new step.
                this.SetBackingValue(value, nameof(this.CurrentStep));
                this.UpdateWizardStep();
            }
        }

        public int SelectedPanelIndex
        {
            get
            {
                return this.GetBackingValue<int>(nameof(this.SelectedPanelIndex));
            }

            set
            {
                this.SetBackingValue(value, nameof(this.SelectedPanelIndex));
            }
        }

        public HiFirmwareInformationData Status
        {
            get
            {
                return this.GetBackingValue<HiFirmwareInformationData>(nameof(this.Status));
            }

            set
            {
                this.SetBackingValue(value, nameof(this.Status));
            }
        }

        public string NewFirmwareVersion
        {
            get
            {
                return this.GetBackingValue<string>(nameof(this.NewFirmwareVersion));
            }

            set
            {
                this.SetBackingValue(value, nameof(this.NewFirmwareVersion));
            }
        }

        /// <summary>
        /// Built in AddCommands but never added to Commands. NotifyUi therefore refreshes it by
        /// itself.
        /// </summary>
        public IUICommand? CancelCommand { get; private set; }

        public string? FooterText
        {
            get
            {
                return this.GetBackingValue<string?>(nameof(this.FooterText));
            }

            private set
            {
                this.SetBackingValue(value, nameof(this.FooterText));
            }
        }

        /// <summary>
        /// Always executable, but available only at the Finish step through IsContinueAvailable.
        /// </summary>
        public UICommand? ContinueCommand { get; set; }

        /// <summary>
        /// Read only in the forced scenario. If it is null there, the per-side collections keep
        /// their constructor values.
        /// </summary>
        public Sideable<IInstrumentData>? HiInfos { get; set; }

        public ObservableSideable<object> HiImages
        {
            get
            {
                return this.GetBackingValue<ObservableSideable<object>>(nameof(this.HiImages));
            }

            set
            {
                this.SetBackingValue(value, nameof(this.HiImages));
            }
        }

        public ObservableSideable<List<InstrumentFeatureItem>> PossibleFittingLevels
        {
            get
            {
                return this.GetBackingValue<ObservableSideable<List<InstrumentFeatureItem>>>(nameof(this.PossibleFittingLevels));
            }

            set
            {
                this.SetBackingValue(value, nameof(this.PossibleFittingLevels));
            }
        }

        public ObservableSideable<bool> HasCorruptedData
        {
            get
            {
                return this.GetBackingValue<ObservableSideable<bool>>(nameof(this.HasCorruptedData));
            }

            set
            {
                this.SetBackingValue(value, nameof(this.HasCorruptedData));
            }
        }

        public ObservableSideable<InstrumentFeatureItem?> FittingLevelReceiver
        {
            get
            {
                return this.GetBackingValue<ObservableSideable<InstrumentFeatureItem?>>(nameof(this.FittingLevelReceiver));
            }

            set
            {
                this.SetBackingValue(value, nameof(this.FittingLevelReceiver));
            }
        }

        /// <summary>
        /// False while work is running and at Finish, so the medium cannot be changed once the
        /// wizard has completed.
        /// </summary>
        public bool IsMediumsCommandEnabled
        {
            get
            {
                return this.IsIdle && this.CurrentStep != HiFirmwareUpgradeWizardStep.Finish;
            }
        }

        /// <summary>
        /// Passed by ExecuteHelp as the argument to the OpenHelp command.
        /// </summary>
        public override string? HelpId => "Help.6B_InstrumentUpdater";

        protected override string MediumsCommandLabelKey => "String.HiFirmwareUpgradeWizard.Detect";

        public override void Initialize()
        {
            // The lock is published before base initialization. CleanupAfterClosing publishes the
            // matching unlock.
            this.PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Lock });
            base.Initialize();

            // The forced scenario copies the prepared HiInfos, while the normal path derives the
            // data from the current selection.
            if (this.IsForcedScenario)
            {
                this.InitializeInstrumentDataWhenForcedScenario();
            }
            else
            {
                this.ignoreFirstDetectionStatusChanged = true;
                this.InitializeInstrumentData();
            }

            // Set last. The setter also selects the first step's panel, so the wizard opens there
            // whichever path ran.
            this.CurrentStep = HiFirmwareUpgradeWizardStep.GetReady;
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            // Unlock runs after base cleanup. ContinueFlow can also publish it when no connect is
            // possible.
            this.PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Unlock });
        }

        protected override void AddCommands()
        {
            // The base commands are relabeled and registered in this order: Update,
            // ContinueUpdate, Reconnect, Continue, Help. FirmwareInformationCommand only gets a
            // label here and is not added.
            base.AddCommands();

            this.CancelCommand = new UICommand(this.ExecuteCancel, this.CanExecuteCancel) { Id = "Cancel", LabelKey = "String.Common.Command.Cancel.Label" };

            this.UpdateCommand.LabelKey = "String.HiFirmwareUpgradeWizard.Command.Update";
            this.Commands.Add(this.UpdateCommand);

            this.ContinueUpdateCommand.LabelKey = "String.HiFirmwareUpgradeWizard.Command.ContinueUpdate";
            this.Commands.Add(this.ContinueUpdateCommand);

            this.ReconnectCommand.LabelKey = "String.HiFirmwareUpgradeWizard.Command.Reconnect";
            this.Commands.Add(this.ReconnectCommand);

            this.FirmwareInformationCommand.LabelKey = "String.HiFirmwareUpgradeWizard.Command.FirmwareInformation";

            // The always-true CanExecuteContinue keeps it clickable. The third argument,
            // IsContinueAvailable, limits it to the Finish step.
            this.ContinueCommand = new UICommand(this.ExecuteContinue, CanExecuteContinue, this.IsContinueAvailable)
            {
                Id = "Continue",
                LabelKey = "String.HiFirmwareUpgradeWizard.Command.Continue",
                Alignment = ButtonAlignment.Right,
                IsPreferred = true
            };
            this.Commands.Add(this.ContinueCommand);

            // Has no label key and only forwards to OpenHelp with HelpId.
            var help = new UICommand(this.ExecuteHelp)
            {
                Id = "Help",
                Alignment = ButtonAlignment.Left
            };
            this.Commands.Add(help);
        }

        protected override bool IsUpdateCommandAvailable()
        {
            // Hides Update once Finish is reached, even if the base would still allow it.
            return base.IsUpdateCommandAvailable() && this.CurrentStep != HiFirmwareUpgradeWizardStep.Finish;
        }

        protected override void BeforeUpdate()
        {
            base.BeforeUpdate();
            // The step changes after the base preparation, so the Update panel shows as the
            // upgrade begins.
            this.CurrentStep = HiFirmwareUpgradeWizardStep.Update;
        }

        protected override void BeforeReconnect()
        {
            base.BeforeReconnect();
            // Reconnecting returns the wizard to the first step.
            this.CurrentStep = HiFirmwareUpgradeWizardStep.GetReady;
        }

        protected override void BeforeStartFromDetection()
        {
            base.BeforeStartFromDetection();
            // A restart from detection also returns to the first step.
            this.CurrentStep = HiFirmwareUpgradeWizardStep.GetReady;
        }

        protected override void NotifyUi()
        {
            base.NotifyUi();

            // The step is handled first because UpdateFooterText depends on CurrentStep.
            this.UpdateWizardStep();
            this.UpdateFooterText();
            this.UpdateFirmwareVersionAndStatus();

            // CancelCommand and FirmwareInformationCommand are not in Commands, so they must be
            // refreshed explicitly here.
            this.CancelCommand?.Refresh();
            this.FirmwareInformationCommand?.Refresh();

            // needed to update commands, that use non-UI dependent parameters, like Troubleshoot view
            this.Commands.ForEach(x => x.Refresh());
        }

        protected override string GetInstrumentName(string internalInstrumentModel, string style)
        {
            // If either part is null or empty, the result is an empty name and the helper is not
            // called.
            if (string.IsNullOrEmpty(internalInstrumentModel) || string.IsNullOrEmpty(style))
            {
                return string.Empty;
            }

            return instrumentNameHelper.GetLocalizedInstrumentName(internalInstrumentModel, style, null, null, false);
        }

        protected override void StartWithConnected(IInstrumentFirmwareUpgradeSupport instrumentFirmwareUpgradeSupport)
        {
            // The connected start used here also handles a lost connection, unlike a plain start.
            instrumentFirmwareUpgradeSupport.StartWithConnectedAndHandleConnectionLost();
        }

        protected override void ContinueFlow()
        {
            // If a connect can run, it reconnects into the active fitting session. Otherwise the
            // lock from Initialize is released at once.
            if (this.detectConnectCommandWrapper.Value.CanExecuteConnect())
            {
                this.detectConnectCommandWrapper.Value.ExecuteConnectAfterUpgrade(this.ActiveFittingSessionId);
            }
            else
            {
                this.PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Unlock });
            }
        }

        protected override void OnInstrumentUpgradeSucceeded(object sender, InstrumentUpgradeSucceededEvent obj)
        {
            // Captures each side's CurrentVersion before the base handler runs, as a pair of (pre,
            // post). The post value starts empty and a missing instrument gives an empty pre
            // value.
            var hfiPreInfoData = this.DetectedInstruments.ToSideable.Select(instr => (HiFirmwareInformationDataPreInfo: instr?.CurrentVersion ?? string.Empty, HiFirmwareInformationDataPostInfo: string.Empty));
            base.OnInstrumentUpgradeSucceeded(sender, obj);
            // After the base handler, each detected side's post value is filled from the left or
            // right instrument's CurrentVersion. The logger then receives the before and after
            // versions.
            foreach (var side in this.DetectedInstruments.Sides)
            {
                hfiPreInfoData.Assign(side, (hfiPreInfoData.Value(side).HiFirmwareInformationDataPreInfo, (side == StrictSide.Left) ? this.DetectedInstruments.Left.CurrentVersion : this.DetectedInstruments.Right.CurrentVersion));
            }

            // Logging needs only that every side has finished, even if some failed. The Finish
            // step below also needs that none failed.
            if (this.AllFinished)
            {
                this.LogIfDemoFlexFirmwareMismatchCorrected(hfiPreInfoData);
            }

            if (this.AllFinished && !this.AnyFailed)
            {
                this.CurrentStep = HiFirmwareUpgradeWizardStep.Finish;
            }

            // Called even when the step does not change, so footer, version and commands reflect
            // the new per-side results.
            this.NotifyUi();
        }

        protected override void AfterDetectionStatusChanged()
        {
            // Troubleshoot is updated before the base hook and before the first-change skip, so it
            // runs on every detection change.
            this.UpdateTroubleshootAfterDetection();
            base.AfterDetectionStatusChanged();

            // Clears the flag and returns, so only this one change is skipped and later ones
            // re-read the detected data.
            if (this.ignoreFirstDetectionStatusChanged)
            {
                this.ignoreFirstDetectionStatusChanged = false;
                return;
            }

            this.InitializeInstrumentDataAfterDetectionStatusChanged();
        }

        private void ExecuteCancel()
        {
            // Cancel and Continue both go through Close, so both get the same confirmation and
            // busy checks.
            this.Close();
        }

        private bool CanExecuteCancel()
        {
            // Also decides in Close whether the dialog may actually close or whether the
            // cannot-close message appears.
            return !this.IsBusy();
        }

        private void ExecuteContinue()
        {
            this.Close();
        }

        private static bool CanExecuteContinue()
        {
            return true;
        }

        private bool IsContinueAvailable()
        {
            return this.CurrentStep == HiFirmwareUpgradeWizardStep.Finish;
        }

        private void ExecuteHelp()
        {
            // Looks the help command up by the id "OpenHelp" and hands it HelpId.
            this.GetCommand("OpenHelp").Execute(this.HelpId);
        }

        private void InitializeInstrumentDataWhenForcedScenario()
        {
            if (this.HiInfos != null)
            {
                foreach (var side in this.HiInfos.StrictSides())
                {
                    // All four per-side values, including the corrupted-data flag, are copied as
                    // HiInfos supplies them for each strict side.
                    this.FittingLevelReceiver[side] = this.HiInfos.Value(side).FittingLevelReceiver;
                    this.PossibleFittingLevels[side] = this.HiInfos.Value(side).PossibleFittingLevels;
                    this.HiImages[side] = this.HiInfos.Value(side).ImageToShow;
                    this.HasCorruptedData[side] = this.HiInfos.Value(side).HasCorruptedData;
                }
            }
        }

        private void InitializeInstrumentData()
        {
            // Pairs the selected instruments with their own sides, so only sides that have a
            // selected instrument are visited.
            foreach (var sideOfInstrumentKey in this.SelectionSupport.Value.Instruments.ToSideable.SidedValuesForSides(this.SelectionSupport.Value.Instruments.ToSideable))
            {
                var side = sideOfInstrumentKey.Side;
                var hipcConfiguration = sideOfInstrumentKey.Value.InstrumentId;
                var smartSpeakerModuleData = sideOfInstrumentKey.Value.SmartSpeakerModuleData;

                // GetPossibleFittingLevel returns the possible levels and, through the out
                // parameter, the level for the receiver. Both are stored for the same side.
                var possibleFittingLevel = this.instrumentHelpers.Value.GetPossibleFittingLevel(hipcConfiguration, smartSpeakerModuleData, out var fittingLevelReceiver);
                this.FittingLevelReceiver[side] = fittingLevelReceiver;
                this.PossibleFittingLevels[side] = possibleFittingLevel;
                // The image depends on the selected acoustics for that instrument id as well as on
                // the instrument and side. HasCorruptedData is not set on this path.
                this.HiImages[side] = this.instrumentImageManager.Value.GetInstrumentImage(
                    sideOfInstrumentKey.Value,
                    side,
                    this.acousticsManager.Value.GetSelectedAcoustics(sideOfInstrumentKey.Value.InstrumentId));
            }
        }

        private void InitializeInstrumentDataAfterDetectionStatusChanged()
        {
            // Uses the detected instruments rather than the selection, so the data reflects what
            // is actually connected after a detection change.
            foreach (var hiFirmwareInformationData in this.InstrumentsSource)
            {
                var side = hiFirmwareInformationData.Side;
                var hipcConfiguration = this.ToInstrumentKey(hiFirmwareInformationData);

                // For corrupted data, both fitting-level entries are cleared and the
                // unknown-instrument image is shown for the key built from the detected data.
                if (hiFirmwareInformationData.HasCorruptedData)
                {
                    this.FittingLevelReceiver[side] = null;
                    this.PossibleFittingLevels[side] = null;
                    this.HiImages[side] = this.instrumentImageManager.Value.GetUnknownInstrumentImage(hipcConfiguration, side);
                    this.HasCorruptedData[side] = true;
                }
                else
                {
                    // Otherwise it does the same derivation as InitializeInstrumentData, but from
                    // detected configuration, and clears the corrupted flag for the side.
                    var possibleFittingLevel = this.instrumentHelpers.Value.GetPossibleFittingLevel(hiFirmwareInformationData.HipcConfiguration, hiFirmwareInformationData.SmartSpeakerModuleData, out var fittingLevelReceiver);
                    this.FittingLevelReceiver[side] = fittingLevelReceiver;
                    this.PossibleFittingLevels[side] = possibleFittingLevel;
                    this.HiImages[side] = this.instrumentImageManager.Value.GetInstrumentImage(
                        hipcConfiguration,
                        side,
                        this.acousticsManager.Value.GetSelectedAcoustics(hipcConfiguration.InstrumentId));
                    this.HasCorruptedData[side] = false;
                }
            }
        }

        private InstrumentKey ToInstrumentKey(HiFirmwareInformationData hiFirmwareInformationData)
        {
            // Builds the key the image manager needs from detected data. The family name comes
            // from the configuration's ProductModel, and the smart speaker module data is passed
            // through.
            return new InstrumentKey
            {
                Family = new FamilyKey
                {
                    Name = hiFirmwareInformationData.HipcConfiguration.ProductModel()
                },
                InstrumentId = hiFirmwareInformationData.HipcConfiguration,
                SmartSpeakerModuleData = hiFirmwareInformationData.SmartSpeakerModuleData
            };
        }

        private void Close()
        {
            LoggingExtensions.PerformanceAreasLogging?.OnFirmwareUpgradeWindowClosing();
            // When ConfirmClosing reports that not all devices are updated, a modal warning asks
            // first. Choosing Cancel leaves the wizard open.
            if (!this.ConfirmClosing())
            {
                // Captured by the Ok action and read after ShowModal returns, so it stays false
                // unless Ok was chosen.
                bool result = false;
                this.confirmationService.Value.Builder()
                    .WithTitleAndContentKeys("String.FirmwareUpgrade.Warning", "String.FirmwareUpgrade.NotAllDevicesUpdated")
                    .WithSeverity(Severity.Warning)
                    .WithCommands(new Dictionary<string, System.Action>
                    {
                        ["Cancel"] = () => { },
                        ["Ok"] = () => { result = true; }
                    })
                    .MakePrimary("Ok")
                    .ShowModal();
                if (!result)
                {
                    return;
                }
            }

            // Closing happens only when the wizard is not busy. Otherwise a cannot-close warning
            // is shown, even after the user confirmed above.
            if (this.CanExecuteCancel())
            {
                // DialogResult and the host-closed notification run inside an event lock for the
                // current fitting session, which is released when the using block ends.
                using (new NoahOfficeEventLock(this.fittingSupport.Value.SessionId, this.eventAggregator.Value))
                {
                    this.DialogResult = true;
                    this.OnDialogHostClosed();
                }
            }
            else
            {
                this.confirmationService.Value.RequestConfirmation(
                    new Dictionary<string, System.Action>
                    {
                        ["Ok"] = () => { }
                    },
                    "String.FirmwareUpgrade.Warning",
                    "String.FirmwareUpgrade.CannotClose",
                    Severity.Warning,
                    true,
                    false);
            }
        }

        private void UpdateWizardStep()
        {
            // Panel indexes are zero-based while the step values are offset by one. For example, a
            // step with underlying value 2 selects panel 1.
            this.SelectedPanelIndex = (int)this.CurrentStep - 1;
        }

        private void UpdateFooterText()
        {
            if (this.CurrentStep == HiFirmwareUpgradeWizardStep.GetReady)
            {
                // The estimated total time is shown only on the first step and only when an update
                // can run. Every other case leaves the footer empty.
                this.FooterText = this.CanUpdate() ? this.TotalEstimatedTimeFormatted : string.Empty;
            }
            else
            {
                this.FooterText = string.Empty;
            }
        }

        private void UpdateFirmwareVersionAndStatus()
        {
            var firmwareVersion = string.Empty;

            // Each instrument with an available version overwrites the previous one, so the last
            // one in InstrumentsSource decides Status and NewFirmwareVersion. If none has a
            // version, Status is left unchanged and the version becomes empty.
            foreach (var instrument in this.InstrumentsSource.Where(x => x.HasAvailableVersion))
            {
                this.Status = instrument;
                firmwareVersion = instrument.AvailableVersion;
            }

            this.NewFirmwareVersion = firmwareVersion;
        }

        private void UpdateTroubleshootAfterDetection()
        {
            if (this.CurrentStep == HiFirmwareUpgradeWizardStep.GetReady)
            {
                // Acts only on the first step and only when every header state is AllOff. In all
                // other cases the existing Troubleshoot is left as it was.
                if (this.Header.State.All(state => state == ConnectionState.AllOff))
                {
                    // A wired medium reports NoConnectedDevice. Any other medium reports Unknown,
                    // and the matching status message's description becomes the troubleshoot text.
                    var type = (this.Mediums.SelectedValue == UpgradeCommunicationMedium.Wired) ? StatusType.NoConnectedDevice : StatusType.Unknown;
                    this.Troubleshoot = new UIDataItem()
                    {
                        Description = this.statusMessagesBuilder.Value.CreateStatusMessage(type).Description?.ToString()
                    };
                }
            }
        }
    }
}
