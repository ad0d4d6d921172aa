/*
 * Drives the pre-visit onboarding as a state machine over the private Step enum, from the welcome
 * screen through consent, pairing, connection, battery and permission checks, and on to the remote
 * visit. Each GoNextAsync call looks up the action for CurrentStep in _goNextFactory. That action
 * first moves CurrentStep to the next step and then runs that step's check. A passing check calls
 * GoNextAsync again, so a run of passing checks advances in one chain, and a failing check stops
 * the chain on an info page. Sign-in state reaches the welcome screen through a BehaviorSubject
 * that is refreshed on start and after sign-in or sign-up.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.Authentication;
using Syrora.OneApp.Module.Contracts.PairingFlow;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.RemoteAssistance.Core.AppMessages;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows.Consent;
using Syrora.OneApp.Module.RemoteAssistance.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows.LearnMore;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding.LowBattery;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Flows
{
    internal sealed class BeforeTheVisitFlow : IBeforeTheVisitFlow
    {
        /// <summary>
        /// Starts at false. Because it is a BehaviorSubject, the welcome screen gets the latest
        /// value as soon as it subscribes, and each RefreshLoggedInStateAsync call pushes a new
        /// value to it.
        /// </summary>
        private readonly ISubject<bool> _isUserLoggedInSubject = new BehaviorSubject<bool>(false);
        /// <summary>
        /// One threshold for both the phone and each hearing instrument side. A reading of 49
        /// counts as low and 50 counts as OK.
        /// </summary>
        private readonly int _minimumBatteryLevel = 50;
        /// <summary>
        /// Maps each step to the action that runs when the user goes next from that step. Every
        /// Step value has an entry.
        /// </summary>
        private readonly IDictionary<Step, Func<Task>> _goNextFactory;
        private readonly ISessionStateTracker _sessionStateTracker;
        private readonly IVisitFlow _visitFlow;
        private readonly ILearnMoreFlow _learnMoreFlow;
        private readonly IConsentFlow _consentFlow;
        private readonly INavigationService _navigationService;
        private readonly ITokenProvider _tokenProvider;
        private readonly ICameraInfo _cameraInfo;
        private readonly IMicrophoneInfo _microphoneInfo;
        private readonly IRemoteVisitInProgressMessageInvoker _remoteSessionInProgressMessageInvoker;
        private readonly IAppMessagingCenter _appMessagingCenter;
        private readonly ISignInFacade _signInFacade;
        private readonly ISignUpFacade _signUpFacade;
        private readonly IPairingFlowFacade _pairingFlowFacade;
        private readonly IReconnectFlowFacade _reconnectFlowFacade;
        private readonly IBatteryLevelsTracker _batteryLevelsTracker;
        private readonly IBatteryInfo _batteryInfo;

        /// <summary>
        /// Always set by MoveToStepAsync before a step's check runs, so a GoNextAsync call made
        /// inside that check advances from the new step.
        /// </summary>
        private Step CurrentStep { get; set; }

        public BeforeTheVisitFlow(ISessionStateTracker sessionStateTracker,
            IVisitFlow visitFlow,
            ILearnMoreFlow learnMoreFlow,
            IConsentFlow consentFlow,
            INavigationService navigationService,
            ITokenProvider tokenProvider,
            ICameraInfo cameraInfo,
            IMicrophoneInfo microphoneInfo,
            IRemoteVisitInProgressMessageInvoker remoteSessionInProgressMessageInvoker,
            IAppMessagingCenter appMessagingCenter,
            ISignInFacade signInFacade,
            ISignUpFacade signUpFacade,
            IPairingFlowFacade pairingFlowFacade,
            IReconnectFlowFacade reconnectFlowFacade,
            INoInternetPopupFacade noInternetPopupFacade,
            IBatteryLevelsTracker batteryLevelsTracker,
            IBatteryInfo batteryInfo)
        {
            _sessionStateTracker = sessionStateTracker;
            _visitFlow = visitFlow;
            _learnMoreFlow = learnMoreFlow;
            _consentFlow = consentFlow;
            _navigationService = navigationService;
            _tokenProvider = tokenProvider;
            _cameraInfo = cameraInfo;
            _microphoneInfo = microphoneInfo;
            _remoteSessionInProgressMessageInvoker = remoteSessionInProgressMessageInvoker;
            _signInFacade = signInFacade;
            _signUpFacade = signUpFacade;
            _pairingFlowFacade = pairingFlowFacade;
            _reconnectFlowFacade = reconnectFlowFacade;
            _batteryLevelsTracker = batteryLevelsTracker;
            _batteryInfo = batteryInfo;
            _appMessagingCenter = appMessagingCenter;

            // The chain runs Welcome, ConsentCheck, PairingCheck, ConnectionCheck, BatteryCheck,
            // PermissionCheck, then back to Welcome, which starts the visit. For example, going
            // next from PairingCheck sets ConnectionCheck and runs CheckConnectionAsync(true).
            // Only the Welcome entry is gated on internet access; noInternetPopupFacade is
            // captured only by that lambda and not kept in a field.
            _goNextFactory = new Dictionary<Step, Func<Task>>
            {
                {
                    Step.Welcome,
                    () => noInternetPopupFacade.RunIfInternetAvailable(() =>
                        MoveToStepAsync(Step.ConsentCheck, CheckConsentStatusAsync))
                },
                {
                    Step.ConsentCheck,
                    () => MoveToStepAsync(Step.PairingCheck, () => CheckPairingAsync(true))
                },
                {
                    Step.PairingCheck,
                    () => MoveToStepAsync(Step.ConnectionCheck, () => CheckConnectionAsync(true))
                },
                {
                    Step.ConnectionCheck,
                    () => MoveToStepAsync(Step.BatteryCheck, CheckBatteryAsync)
                },
                {
                    Step.BatteryCheck,
                    () => MoveToStepAsync(Step.PermissionCheck, CheckPermissionsAsync)
                },
                {
                    Step.PermissionCheck,
                    () => MoveToStepAsync(Step.Welcome, GoToRemoteVisitAsync)
                },
            };
        }

        public async Task StartAsync()
        {
            CurrentStep = Step.Welcome;
            _remoteSessionInProgressMessageInvoker.MarkVisitModuleAsEnabled();
            // Awaited before navigating, so the welcome screen receives the current sign-in value
            // on its first subscription and not just the initial false.
            await RefreshLoggedInStateAsync();
            await _navigationService.NavigateToAsync<WelcomeScreenViewModel, IObservable<bool>>(NavigationTags.VisitTag,
                _isUserLoggedInSubject);
        }

        public Task GoNextAsync()
        {
            // Throws KeyNotFoundException if a Step value is added without a matching dictionary
            // entry.
            return _goNextFactory[CurrentStep].Invoke();
        }

        public Task GoBackAsync()
        {
            if (CurrentStep == Step.Welcome)
            {
                // Going back from Welcome leaves the module, so the module is marked disabled
                // before the visit navigation is popped.
                _remoteSessionInProgressMessageInvoker.MarkVisitModuleAsDisabled();
                return _navigationService.GoBackAsync(NavigationTags.VisitTag);
            }

            // From any later step, going back resets the step to Welcome and removes all pages
            // pushed under the onboarding tag.
            return MoveToStepAsync(Step.Welcome, GoBackToWelcomeScreen);
        }

        public async Task OpenTopicAsync(BeforeTheVisitTopic topic)
        {
            switch (topic)
            {
                case BeforeTheVisitTopic.LearnMore:
                    await _learnMoreFlow.StartAsync();
                    break;
                case BeforeTheVisitTopic.SignIn:
                    // After sign-in, and after sign-up below, the login state is re-read so the
                    // welcome screen reflects the result.
                    await _signInFacade.Start(new SignInCallback(RefreshLoggedInStateAsync));
                    break;
                case BeforeTheVisitTopic.CreateAccount:
                    await _signUpFacade.Start(new SignUpCallback(RefreshLoggedInStateAsync));
                    break;
                case BeforeTheVisitTopic.Pairing:
                    // When pairing ends, the pairing check is re-run without the info page, so a
                    // still-unpaired state does not reopen pairing.
                    await _pairingFlowFacade.Start(new PairingFlowCallbacks(() => CheckPairingAsync(false), false));
                    break;
                case BeforeTheVisitTopic.Connecting:
                    await RunReconnectionFlow();
                    break;
            }
        }

        private Task MoveToStepAsync(Step nextStep, Func<Task> stepOperation)
        {
            CurrentStep = nextStep;
            return stepOperation.Invoke();
        }

        private Task CheckConsentStatusAsync()
        {
            // The consent flow receives GoNextAsync and GoBackAsync as its two completion
            // callbacks, so it either continues into the pairing check or returns toward Welcome.
            var completionHandler = new CompletionHandler(() => GoNextAsync(), GoBackAsync);
            return _consentFlow.StartAsync(completionHandler);
        }

        private Task CheckPairingAsync(bool shouldDisplayInfoPage = true)
        {
            // The presence of the unpaired message is the only signal read here.
            bool hadPairingMessage = _appMessagingCenter.HasMessageWithId(AppMessageId.HIsUnpaired);

            if (!hadPairingMessage)
            {
                // No unpaired message means the check passes. GoNextAsync advances from whatever
                // CurrentStep holds: from PairingCheck it goes on to the connection check.
                return GoNextAsync();
            }

            if (!shouldDisplayInfoPage)
            {
                // Still unpaired after the pairing flow means the flow jumps straight to the
                // battery check and skips the connection check.
                return MoveToStepAsync(Step.BatteryCheck, CheckBatteryAsync);
            }

            return OpenTopicAsync(BeforeTheVisitTopic.Pairing);
        }

        private Task CheckConnectionAsync(bool shouldDisplayInfoPage = true)
        {
            // True only when a connected message exists and it passes the all-instruments filter.
            bool isHiConnected = _appMessagingCenter
                .GetMessage<HIsConnectedMessage>()
                is not null and var isConnectedMessage
                && AlertFilters.ForAllInstruments.Filter(isConnectedMessage);

            bool hadPairingMessage = _appMessagingCenter.HasMessageWithId(AppMessageId.HIsUnpaired);

            // An unpaired message also lets the flow continue, which matches how the pairing check
            // skips the connection check when the state is unpaired.
            if (isHiConnected || hadPairingMessage)
            {
                return GoNextAsync();
            }

            if (!shouldDisplayInfoPage)
            {
                // After reconnection, a failed check shows no page, and the user stays where they
                // are.
                return Task.CompletedTask;
            }

            return _navigationService.NavigateToAsync<ConnectHearingAidsViewModel>(NavigationTags.OnboardingTag,
                animated: true);
        }

        private async Task CheckBatteryAsync()
        {
            var isDeviceBatteryLow = CheckIfDeviceBatteryIsLow();
            var (isLeftBatteryLow, isRightBatteryLow) = CheckIfHiBatteryIsLow();

            // Any single low reading shows the low battery page with all three flags and ends the
            // chain there; the flow does not advance.
            if (isDeviceBatteryLow || isLeftBatteryLow || isRightBatteryLow)
            {
                await _navigationService.NavigateToAsync<LowBatteryViewModel, LowBatteryState>(NavigationTags.OnboardingTag,
                    new LowBatteryState(isRightBatteryLow, isLeftBatteryLow, isDeviceBatteryLow));
                return;
            }

            await GoNextAsync();
        }

        private bool CheckIfDeviceBatteryIsLow()
        {
            var state = _batteryInfo.CurrentChargeState;

            // A phone that is charging never counts as low. For example, 30% while charging
            // passes, and 30% while not charging is low.
            return !state.IsCharging && state.ChargeLevel.Value < _minimumBatteryLevel;
        }

        private (bool, bool) CheckIfHiBatteryIsLow()
        {
            var currentLevel = _batteryLevelsTracker.CurrentLevels;

            // Both sides are OK when each side is missing or at 50% or more.
            if (IsHiBatteryOk(currentLevel.Left) && IsHiBatteryOk(currentLevel.Right))
            {
                return (false, false);
            }

            var batteryType = _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType();

            if (batteryType.HasValue)
            {
                // The HAL's battery types (disposable, rechargeable, mixed) name no side: the measured
                // sides are flagged.
                switch (batteryType.Value)
                {
                    case BatteryType.Disposable:
                    case BatteryType.Rechargeable:
                    case BatteryType.Mixed:
                        // For a known battery type, only the failing sides are flagged. For
                        // example, left at 40% and right missing gives (true, false).
                        return (!IsHiBatteryOk(currentLevel.Left), !IsHiBatteryOk(currentLevel.Right));
                    default:
                        // Any other battery type value flags neither side, even when a reading is
                        // below the threshold.
                        return (false, false);
                }
            }

            // With no battery type available, both sides are flagged once either side is low.
            return (true, true);
        }

        private bool IsHiBatteryOk(BatteryLevel? level)
        {
            // A side with no reading counts as OK.
            return level is null || level.Percentage.Value >= _minimumBatteryLevel;
        }

        private async Task CheckPermissionsAsync()
        {
            // Camera and microphone permission are requested one after the other. The results are
            // not read, so the flow advances either way.
            await _cameraInfo.RequestPermission();
            await _microphoneInfo.RequestPermission();
            await GoNextAsync();
        }

        private async Task GoToRemoteVisitAsync()
        {
            // CurrentStep is already Welcome here. The onboarding pages are removed only after the
            // visit flow's task completes.
            await _visitFlow.StartAsync();
            await GoBackToWelcomeScreen();
        }

        private Task GoBackToWelcomeScreen()
        {
            return _navigationService.RemovePagesAsync(NavigationTags.OnboardingTag);
        }

        private async Task RefreshLoggedInStateAsync()
        {
            var isLoggedIn = await _tokenProvider.IsUserLoggedInAsync();
            _isUserLoggedInSubject.OnNext(isLoggedIn);
        }

        private Task RunReconnectionFlow()
        {
            // Success and end of flow both re-run the connection check without the info page, so
            // either way the onboarding continues only if the instruments are now connected.
            var onSuccess = () => CheckConnectionAsync(false);
            var onEndFlow = () => CheckConnectionAsync(false);

            return _reconnectFlowFacade.Start(new CompletionHandler(onSuccess, onEndFlow));
        }

        /// <summary>
        /// Declared in the order the steps run in the _goNextFactory chain.
        /// </summary>
        private enum Step
        {
            Welcome = 0,
            ConsentCheck = 1,
            PairingCheck = 2,
            ConnectionCheck = 3,
            BatteryCheck = 4,
            PermissionCheck = 5
        }
    }
}
