/*
 * Specializes the shared firmware upgrade view model for this view through overrides of its hooks.
 * Every upgrade event handler, and ContinueUpdate, clears the inline banner and then delegates to
 * the base class. On a successful upgrade the handler records each side's version before and after
 * the base handling, and logs a demo-flex mismatch check once all sides are finished. After the
 * flow ends, the view model reconnects when the connect command can run and otherwise publishes an
 * unlock event. A feature toggle decides whether the cannot-restore-settings warning appears as an
 * inline error banner or through the base general message.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
    /// <summary>
    /// IsSingleton = false means each import gets its own instance, so banner and message state is
    /// not shared between views.
    /// </summary>
    [Export(typeof(HiFirmwareUpgradeViewModel), IsSingleton = false)]
    public class HiFirmwareUpgradeViewModel : HiFirmwareUpgradeViewModelBase
    {
        /// <summary>
        /// Kept lazy, so the wrapper is resolved only when ContinueFlow first reads Value.
        /// </summary>
        private readonly Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper;
        private readonly InstrumentNameHelper instrumentNameHelper;

        [ImportingConstructor]
        public HiFirmwareUpgradeViewModel(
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
            [Instance(IsOptional = true)] Lazy<ILogging<HiFirmwareUpgradeViewModel>> logging = null)
            : base(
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
            // The helper is built once from the view model support's string resolver and reused
            // for every name lookup.
            this.instrumentNameHelper = new InstrumentNameHelper(viewModelSupport.StringResolver);
        }

        protected override string GetInstrumentName(string internalInstrumentModel, string style)
        {
            // A missing model or style yields an empty name, so the helper is only called when
            // both parts are present.
            if (string.IsNullOrEmpty(internalInstrumentModel) || string.IsNullOrEmpty(style))
            {
                return string.Empty;
            }

            return this.instrumentNameHelper.GetLocalizedInstrumentName(internalInstrumentModel, style, null, null, false);
        }

        protected override void StartWithConnected(IInstrumentFirmwareUpgradeSupport instrumentFirmwareUpgradeSupport)
        {
            // Uses the start variant that also handles a lost connection while the upgrade runs.
            instrumentFirmwareUpgradeSupport.StartWithConnectedAndHandleConnectionLost();
        }

        protected override void ContinueFlow()
        {
            // If connecting is possible, the instruments are connected for the active fitting
            // session; otherwise an unlock event is published so the office lock is released.
            if (this.detectConnectCommandWrapper.Value.CanExecuteConnect())
            {
                this.detectConnectCommandWrapper.Value.ExecuteConnectAfterUpgrade(this.ActiveFittingSessionId);
            }
            else
            {
                base.PublishEvent(
                    new NoahOfficeLockableEvent()
                    {
                        NoahEventAction = NoahEventAction.CreateUnlock,
                    });
            }
        }

        protected override void OnInstrumentUpgradeSucceeded(object sender, InstrumentUpgradeSucceededEvent obj)
        {
            this.InlineBanner = null;

            // Each side's version is read before the base handler runs, paired with an empty
            // placeholder for the version after handling.
            var oldVersionsFromGenie4 = DetectedInstruments.ToSideable
                .Select(instr => (instr?.CurrentVersion ?? string.Empty, string.Empty));

            base.OnInstrumentUpgradeSucceeded(sender, obj);
            foreach (var side in DetectedInstruments.Sides)
            {
                // The placeholder is replaced by the side's current version after base handling;
                // for example, a left side read as "1.0" before and "2.0" after becomes ("1.0",
                // "2.0").
                oldVersionsFromGenie4.Assign(side, (oldVersionsFromGenie4.Value(side).Item1, side == StrictSide.Left ? DetectedInstruments.Left.CurrentVersion : DetectedInstruments.Right.CurrentVersion));
            }

            // The mismatch check runs only when every upgrade has finished, not after each side.
            if (this.AllFinished)
            {
                LogIfDemoFlexFirmwareMismatchCorrected(oldVersionsFromGenie4);
            }
        }

        protected override void OnInstrumentUpgradeProgressChanged(object sender, ProgressTimerEventArgs obj)
        {
            // The banner is cleared before delegating, so an earlier warning does not remain
            // visible while progress updates.
            this.InlineBanner = null;
            base.OnInstrumentUpgradeProgressChanged(sender, obj);
        }

        protected override void OnInstrumentUpgradeError(object sender, InstrumentUpgradeErrorEvent obj)
        {
            this.InlineBanner = null;
            base.OnInstrumentUpgradeError(sender, obj);
        }

        protected override void OnInstrumentUpgradeAborted(object sender, InstrumentUpgradeAbortedEvent obj)
        {
            this.InlineBanner = null;
            base.OnInstrumentUpgradeAborted(sender, obj);
        }

        protected override void ContinueUpdate()
        {
            this.InlineBanner = null;
            base.ContinueUpdate();
        }

        protected override void UpdateGeneralMessageWithCannotRestoreHiSettings()
        {
            // With the toggle on, the warning is shown as an inline banner instead of through the
            // base general message.
            if (IsFeatureEnabled(FeatureName.TI816602))
            {
                // The general message is cleared so the banner is the only place the warning
                // appears.
                this.GeneralMessage = null;
                UpdateCannotRestoreHiSettingsMessage();
            }
            else
            {
                base.UpdateGeneralMessageWithCannotRestoreHiSettings();
            }
        }

        private void UpdateCannotRestoreHiSettingsMessage()
        {
            // An error-severity banner with its indicator at the top, whose text comes from the
            // localized resource key.
            this.InlineBanner = new InlineBanner()
            {
                Severity = Severity.Error,
                LabelKey = "String.FirmwareUpgrade.ReturnToFactorySettingsWarning.Inline",
                IndicatorAlignment = NotificationIndicatorAlignment.Top,
            };
        }
    }
}
