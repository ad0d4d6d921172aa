/*
 * Opens the Verifit probe guide for the current fitting session and then shows the probe tube
 * placement dialog. Initialize registers two commands and two conditions and subscribes to the
 * guide's opened and closed events on the main thread. An open request sets isOpeningProbeGuide,
 * subscribes to device errors, and asks the manager to open. The reply arrives either as
 * ProbeGuideOpenedEvent, which shows the dialog, or as DeviceErrorOccurredEvent, which flags an
 * error. CleanUpOpeningProbeGuideStatus ends that opening phase in every case. Separately,
 * UpdateStatusOfDisclaimerAPTP shows the disclaimer view in OnEar mode unless the user has
 * suppressed it.
 */
using System;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitAssistedProbeTubePlacement
{
    public abstract class VerifitAssistedProbeTubePlacementModuleBase : Module
    {
        protected readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IProbeTubePlacementManager> probeGuide;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IVerifitConfigurationFlow> verifitConfigurator;
        
        /// <summary>
        /// Set by the opened event for this session and cleared by any closed event. It is exposed
        /// as the IsProbeGuideOpened condition.
        /// </summary>
        private bool isProbeGuideOpened;
        /// <summary>
        /// True only while an open request awaits its reply, which is also exactly when the
        /// device-error subscription is active.
        /// </summary>
        private bool isOpeningProbeGuide;
        /// <summary>
        /// Becomes true only when a device error ends an opening attempt. Any later cleanup without
        /// the flag resets it to false.
        /// </summary>
        private bool isErrorReceivedWhileOpeningProbeGuide;

        protected string SessionId => provideFittingSession.Value.SessionId;

        /// <summary>
        /// Same Category and Element as the path DisclaimerDialogAPTPViewModelBase writes from its
        /// Ok command.
        /// </summary>
        private readonly PreferencePath suppressDisclaimerDialogAPTP  = new PreferencePath { Category = "DisclaimerAPTP", Element = "SuppressDisclaimerDialogAPTPHcp" };

        public VerifitAssistedProbeTubePlacementModuleBase(
            IModuleSupport moduleSupport,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IProbeTubePlacementManager> probeGuide, 
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IVerifitConfigurationFlow> verifitConfigurator
            )
            : base(moduleSupport)
        {
            this.confirmationService = confirmationService;
            this.preferenceManager = preferenceManager;
            this.probeGuide = probeGuide;
            this.provideFittingSession = provideFittingSession;
            this.verifitConfigurator = verifitConfigurator;
        }
        
        public override void Initialize()
        {
            RegisterCommand(new PhoenixCommand(ExecuteOpenVerifitAssistedProbeTubePlacementDialog, o => true)
            {
                Id = "OpenVerifitAssistedProbeTubePlacementView"
            });
            
            RegisterCommand(new PhoenixCommand(UpdateStatusOfDisclaimerAPTP, o => true)
            {
                Id = "UpdateStatusOfDisclaimerAPTP"
            });

            // Each condition reads its field when queried, so it reflects the latest event.
            RegisterCondition("IsProbeGuideOpeningWhenVerifitIsUncalibrated", _ => isErrorReceivedWhileOpeningProbeGuide);
            RegisterCondition("IsProbeGuideOpened", _ => isProbeGuideOpened);

            SubscribeToEvent<ProbeGuideOpenedEvent>(OnProbeGuideOpened, EventThread.MainThread);
            SubscribeToEvent<ProbeGuideClosedEvent>(OnProbeGuideClosed, EventThread.MainThread);
        }

        private void ExecuteOpenVerifitAssistedProbeTubePlacementDialog(object parameter)
        {
            // Simulation skips the device and shows the dialog at once. Outside simulation, a
            // click while an open request is still pending is ignored.
            if (IsInSimulationMode())
            {
                CleanUpOpeningProbeGuideStatus();
                DisplayAPTPDialog();
            } 
            else if (!isOpeningProbeGuide)
            {
                if (probeGuide.Value.IsProbeGuideAvailable(SessionId))
                {
                    // The error handler is subscribed before OpenProbeGuide is called, so it is in
                    // place for any error that the request produces.
                    isOpeningProbeGuide = true;
                    SubscribeToEvent<DeviceErrorOccurredEvent>(OnDeviceErrorOccurred, EventThread.MainThread);
                    probeGuide.Value.OpenProbeGuide(SessionId);
                }
                else
                {
                    CleanUpOpeningProbeGuideStatus();
                    // Cleanup here also resets an error flag left by an earlier failed attempt.
                    DisplayAPTPNotAvailableDialog();
                }
            }
        }
        
        private void OnDeviceErrorOccurred(DeviceErrorOccurredEvent e)
        {
            // Errors from other fitting sessions do not affect this session's opening state.
            if (e.FittingSessionId == SessionId)
            {
                // Ends the opening phase with the error flag true, so
                // IsProbeGuideOpeningWhenVerifitIsUncalibrated reports true and no dialog is
                // shown.
                CleanUpOpeningProbeGuideStatus(setIsErrorReceivedWhileOpeningProbeGuide: true);
            }
        }

        private void OnProbeGuideOpened(ProbeGuideOpenedEvent e)
        {
            if (e.FittingSessionId == SessionId)
            {
                isProbeGuideOpened = true;
                // Cleanup runs after the opened flag is set and also clears any error flag from an
                // earlier attempt.
                CleanUpOpeningProbeGuideStatus();
                DisplayAPTPDialog();
            }
        }

        private void OnProbeGuideClosed(ProbeGuideClosedEvent e)
        {
            // Unlike the opened handler, this clears the flag on a closed event from any session.
            isProbeGuideOpened = false;
        }

        protected abstract void DisplayAPTPDialog();
        protected abstract void DisplayAPTPNotAvailableDialog();
        protected abstract bool IsInSimulationMode();

        private void UpdateStatusOfDisclaimerAPTP(object parameter)
        {
            var isVerifitOnlineMode = verifitConfigurator.Value.CurrentMode == Galmeria.Phoenix.BusinessLogic.MeasurementMethod.OnEar; // the flow's modes are the measurement methods; its online (live, on the ear) mode is OnEar
            var isSuppressDisclaimerDialogAPTP = preferenceManager.Value.GetPreference<bool>(suppressDisclaimerDialogAPTP);

            // Example: in OnEar mode with the preference false, the view is shown. Once the user
            // has ticked the box and pressed Ok, the preference is true and nothing is shown.
            if (isVerifitOnlineMode && !isSuppressDisclaimerDialogAPTP)
            {
                // The modal is started through BeginInvoke at Normal priority rather than inside
                // this command call.
                BeginInvoke(() => confirmationService.Value.Builder().UseConfirmationView("DisclaimerDialogAPTPView").ShowModal(), DispatcherPriority.Normal);
            }
        }

        private void CleanUpOpeningProbeGuideStatus(bool setIsErrorReceivedWhileOpeningProbeGuide = false)
        {
            // This is called on the simulation and not-available paths too, where no subscription
            // was made.
            UnsubscribeFromEvent<DeviceErrorOccurredEvent>(OnDeviceErrorOccurred);
            isErrorReceivedWhileOpeningProbeGuide = setIsErrorReceivedWhileOpeningProbeGuide;
            isOpeningProbeGuide = false;
        }
    }
}
