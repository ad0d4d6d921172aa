/*
 * Runs a wizard dialog for demonstrating instruments. It builds on a base class that supplies the
 * wizard steps, the detected instruments, the commands and the firmware upgrade handling.
 * Initialize fills one instrument image per side, taken either from the active fitting session or
 * from the instrument keys passed in as state. The overridden hooks do four jobs: map the current
 * step to a panel index, keep battery warning banners for each side, add the wizard's buttons, and
 * decide how the dialog ends. Continue sets DialogResult to true and cancel sets it to false,
 * while ContinueFlow requests detection when it can and then publishes a start-fitting event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.DemoManager;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.InstrumentImage;
using Galmeria.Phoenix.ApplicationService.LoggingService;


namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    [Export(typeof(DemoFlexWizardViewModel), IsSingleton = false)]
    public class DemoFlexWizardViewModel : DemoFlexWizardViewModelBase
    {
        /// <summary>
        /// These Lazy services are resolved on first use of Value and are kept only for this
        /// class's own use; every other dependency goes straight to the base constructor.
        /// </summary>
        private readonly Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper;
        private readonly Lazy<IInstrumentImageManager> instrumentImageManager;
        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<ICROSSupport> crosSupport;

        /// <summary>
        /// Resource key for the spinner graphic shown while data downloads.
        /// </summary>
        protected override string DownloadingDataGraphicKey
        {
            get { return "ContentControl.DemoFlex.Wizard.Spinner"; }
        }

        /// <summary>
        /// Holds one image per StrictSide, written by side in Initialize.
        /// </summary>
        public ObservableSideable<object> HiImages
        {
            get { return GetBackingValue<ObservableSideable<object>>(nameof(HiImages)); }
            set { SetBackingValue(value, nameof(HiImages)); }
        }

        public string HasUserSettingsGetReadyString
        {
            // Chooses between two localized strings based on HasUserSettings, so the text changes
            // when that value changes.
            get { return HasUserSettings ? GetLocalizedString("String.DemoManager.Wizard.Step.GetReady.HasUserSettings") : GetLocalizedString("String.DemoManager.Wizard.Step.GetReady.HasNoUserSettings"); }
        }

        /// <summary>
        /// Zero-based index of the visible wizard panel, set by UpdateWizardStep.
        /// </summary>
        public int SelectedPanelIndex
        {
            get { return GetBackingValue<int>(nameof(SelectedPanelIndex)); }
            set { SetBackingValue(value, nameof(SelectedPanelIndex)); }
        }

        /// <summary>
        /// Per-side banner collections; the battery handler adds and removes warning banners here.
        /// </summary>
        public UICollection<MiniBanner> LeftMiniBanners { get; private set; } = new UICollection<MiniBanner>();

        public UICollection<MiniBanner> RightMiniBanners { get; private set; } = new UICollection<MiniBanner>();

        /// <summary>
        /// The logging dependency is optional; when it is absent, logging?.Value passes null to the
        /// base, and when it is present the Lazy is forced at once.
        /// </summary>
        [ImportingConstructor]
        public DemoFlexWizardViewModel(Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper, Lazy<IDemoFlexSupport> demoFlexSupport, Lazy<IInstrumentNameProvider> instrumentNameProvider, [Instance("DemoFlex")] Lazy<IInstrumentFirmwareUpgradeSupport> instrumentFirmwareUpgradeSupport, Lazy<IViewController> viewController, Lazy<IStatusMessagesBuilder> statusMessagesBuilder, Lazy<ICommunicationDevicesProvider> communicationDevicesProvider, HiFirmwareInformationData.Factory hiFirmwareInformationDataFactory, [Instance("DemoFlex")] Lazy<IFirmwareUpgradeSupport> firmwareUpgradeSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ITaskService> taskService, Lazy<ISortingService> sortingService, IViewModelSupport viewModelSupport, Lazy<ISessionManager> sessionManager, Lazy<IUsageLoggingCommon> usageLogging, Lazy<IConnectManager> connectManager, Lazy<IPerformanceEventLogging> performanceLogging, Lazy<IInstrumentImageManager> instrumentImageManager, Lazy<IAcousticsManager> acousticsManager, Lazy<ICROSSupport> crosSupport, Lazy<INotificationService> notificationService, Lazy<INotificationTokensProvider> notificationTokensProvider, Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler, Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSessionManager, Lazy<ISpokenNotificationDduPackageManager> spokenNotificationDduPackageManager, Lazy<ITimerProvider> timerProvider, ITelririaProgrammerManager telririaProgrammerManager, [Instance(IsOptional = true)] Lazy<ILogging<DemoFlexWizardViewModel>> logging = null)
            : base(demoFlexSupport, instrumentNameProvider, instrumentFirmwareUpgradeSupport, viewController, statusMessagesBuilder, communicationDevicesProvider, hiFirmwareInformationDataFactory, firmwareUpgradeSupport, selectionSupport, taskService, sortingService, viewModelSupport, sessionManager, usageLogging, connectManager, performanceLogging, notificationService, notificationTokensProvider, smartSpeakerModuleEventHandler, transferSettingsSourceSessionManager, spokenNotificationDduPackageManager, timerProvider, telririaProgrammerManager, logging?.Value)
        {
            this.detectConnectCommandWrapper = detectConnectCommandWrapper;
            this.instrumentImageManager = instrumentImageManager;
            this.acousticsManager = acousticsManager;
            this.crosSupport = crosSupport;

            // Created here, before Initialize runs, so that the indexer writes by side never hit a
            // null collection.
            HiImages = new ObservableSideable<object>();
        }

        public override void Initialize(object state)
        {
            // Base initialization runs first, because the image lookups below read base members
            // such as SelectionSupport and ActiveFittingSessionId.
            base.Initialize(state);

            // Only two state shapes are handled; any other state leaves HiImages empty.
            if (state is PricePointDetails)
            {
                foreach (StrictSide side in SelectionSupport.Value.Instruments.Sides)
                {
                    // If crosSupport is null, the null-conditional passes null instead of
                    // throwing.
                    HiImages[side] = instrumentImageManager.Value.GetSessionInstrumentImage(ActiveFittingSessionId, side, crosSupport?.Value);
                }
            }
            else if (state is Sideable<InstrumentKey> instrument)
            {
                // Yields one entry per side present in the passed instrument keys, so a
                // single-sided selection fills only that side.
                foreach (SidedValue<InstrumentKey> instrumentKeyPerSide in instrument.SidedValuesForSides(instrument))
                {
                    // The manager is cast to the string-keyed base interface to look up the
                    // acoustics selected for this instrument id, which the image lookup then uses.
                    var acoustics = ((IAcousticsManagerBase<string>)acousticsManager.Value).GetSelectedAcoustics(instrumentKeyPerSide.Value.InstrumentId);
                    HiImages[instrumentKeyPerSide.Side] = instrumentImageManager.Value.GetInstrumentImage(instrumentKeyPerSide.Value, instrumentKeyPerSide.Side, acoustics);
                }
            }
        }

        protected override void ContinueFlow()
        {
            // Detection is requested only when the wrapper allows it, but the fitting event below
            // is published in either case.
            if (detectConnectCommandWrapper.Value.CanExecuteDetect())
            {
                PerformanceLogging.Value.LogEvent("DetectionFromDemoFlexWizardRequested");
                detectConnectCommandWrapper.Value.ExecuteDetect();
            }
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.StartFitting });
        }

        protected override void UpdateWizardStep()
        {
            // CurrentStep is cast to int and shifted down by one, so a step whose value is 1
            // selects panel 0 and a step whose value is 3 selects panel 2.
            SelectedPanelIndex = (int)CurrentStep - 1;
        }

        protected override void HandleNotificationsIfBatteryIsTooLowForUpdate()
        {
            // Comparing with true treats a null battery reading as not too low, so only a
            // confirmed low battery on an instrument with an upgrade available counts.
            var instrumentsWithAvailableFirmwareUpgradeDetected = DetectedInstruments.Where(hi => hi.UpgradeAvailable && hi.BatteryData.IsBatteryLevelTooLowForFitting == true).ToArray();
            // If every low-battery instrument can be fitted in the charger and is confirmed
            // charging, no warning is needed on either side. The Any check stops an empty set from
            // taking this early return, since All is true for an empty set.
            if (instrumentsWithAvailableFirmwareUpgradeDetected.Any() && instrumentsWithAvailableFirmwareUpgradeDetected.All(instrument => IsInstrumentFittingInTheChargerCapable.Value(instrument.Side) && instrument.BatteryData.IsBatteryCharging == true))
            {
                RemoveBannerForBatteryTooLow(LeftMiniBanners);
                RemoveBannerForBatteryTooLow(RightMiniBanners);
                return;
            }

            // Example: left instrument low and not charging, right instrument fine; the left
            // banner is added if missing and the right banner is removed.
            if (DetectedInstruments.HasLeft && instrumentsWithAvailableFirmwareUpgradeDetected.Contains(DetectedInstruments.Left))
            {
                // The prefix check keeps repeated calls from adding a second battery banner to the
                // same side.
                if (!LeftMiniBanners.Any(x => x.Id.StartsWith("Id.BatteryTooLow")))
                {
                    LeftMiniBanners.Add(CreateBannerForBatteryTooLow(StrictSide.Left));
                }
            }
            else
            {
                RemoveBannerForBatteryTooLow(LeftMiniBanners);
            }

            if (DetectedInstruments.HasRight && instrumentsWithAvailableFirmwareUpgradeDetected.Contains(DetectedInstruments.Right))
            {
                if (!RightMiniBanners.Any(x => x.Id.StartsWith("Id.BatteryTooLow")))
                {
                    RightMiniBanners.Add(CreateBannerForBatteryTooLow(StrictSide.Right));
                }
            }
            else
            {
                RemoveBannerForBatteryTooLow(RightMiniBanners);
            }
        }

        private MiniBanner CreateBannerForBatteryTooLow(StrictSide side)
        {
            // The Id carries the side, for example Id.BatteryTooLow.Left, and starts with the
            // prefix that the lookup and removal match on.
            return new MiniBanner
            {
                Id = $"Id.BatteryTooLow.{side}",
                Severity = Severity.Warning,
                LabelKey = "String.DemoManager.Wizard.Notification.BatteryTooLowToUpdate"
            };
        }

        private void RemoveBannerForBatteryTooLow(UICollection<MiniBanner> collection)
        {
            // Removes only the first matching banner; a collection with none is left unchanged.
            var bannerToRemove = collection.FirstOrDefault(x => x.Id.StartsWith("Id.BatteryTooLow"));
            if (bannerToRemove != null)
            {
                collection.Remove(bannerToRemove);
            }
        }

        protected override void UpdateHiStatusIfServerError(StrictSide sideToUpdate)
        {
            // Clearing both keys leaves that side's status with no label or graphic after a server
            // error.
            HiStatus[sideToUpdate].LabelKey = null;
            HiStatus[sideToUpdate].GraphicKey = null;
        }

        protected override void AddCommands()
        {
            // Base commands are added first, then these are appended after them.
            base.AddCommands();

            Commands.Add(UpdateCommand);
            Commands.Add(RetryServerCommand);
            Commands.Add(ReconnectCommand);

            Commands.Add(new UICommand(ExecuteHelp, CanExecuteHelp)
            {
                Id = "Help",
                LabelKey = "String.Common.Command.Help.Label",
                Alignment = ButtonAlignment.Left,
            });

            // Continue can always execute; its third delegate is true only on the GetReady step.
            Commands.Add(new UICommand(ExecuteContinue, () => true, () => CurrentStep == DemoFlexWizardStep.GetReady)
            {
                Id = "Continue",
                LabelKey = "String.DemoManager.Wizard.Continue.Label",
                Alignment = ButtonAlignment.Right,
                IsPreferred = true
            });
        }

        protected override void ExecuteCancel()
        {
            // Cancel closes with a false result, while Continue closes with true.
            DialogResult = false;
        }

        protected override bool IsUpdateCommandAvailable()
        {
            // Update is withheld while a server retry is available, so the two are not offered
            // together.
            return base.IsUpdateCommandAvailable() && !IsAvailableRetryServer();
        }

        protected void ExecuteContinue()
        {
            DialogResult = true;
        }

        /// <summary>
        /// Delegates to the shared OpenHelp command with this wizard's HelpId; if no such command
        /// is found, nothing happens.
        /// </summary>
        private void ExecuteHelp()
        {
            ((ICommand)GetCommand("OpenHelp"))?.Execute(HelpId);
        }

        private bool CanExecuteHelp()
        {
            // A blank HelpId disables help, and a missing OpenHelp command also yields false
            // through the null fallback.
            if (string.IsNullOrWhiteSpace(HelpId))
            {
                return false;
            }
            return ((ICommand)GetCommand("OpenHelp"))?.CanExecute(HelpId) ?? false;
        }
    }
}
