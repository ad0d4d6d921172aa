/*
 * Backs the "more" menu with navigation commands that call the menu flow. Remote assistance and
 * showroom commands exist only if their checks pass at construction. Hearing fitness and in-app
 * notifications commands are set from async checks run at construction and again on each
 * OnNavigatedTo, which replace the command or set it to null. Most commands use
 * WithExecutionBlocker(this), and three also expose their running state through the loading
 * properties. The async check subscriptions collect in one CompositeDisposable that is disposed
 * with the view model.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using ReactiveUI;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Module.Contracts.HearingFitness;

namespace Syrora.OneApp.Module.Startup.Core.MenuMore
{
    public partial class MenuMoreViewModel : OneAppViewModel, INavigationAware, IContainAlertBar
    {
        private readonly IMenuMoreFlow _menuMoreFlow;
        private readonly IFeatureToggleService _featureToggleService;
        private readonly IPerformanceMeasurementService _performanceMeasurementService;
        private readonly bool _isRemoteAssistanceEnabled, _isRemoteAssistanceGuard, _isShowroomEnabled;

        /// <summary>
        /// Subscriptions are only added, never removed, so each navigation adds two more until the
        /// view model is disposed.
        /// </summary>
        private CompositeDisposable _subscriptions = new CompositeDisposable();
        /// <summary>
        /// [Reactive] raises change notifications, so bindings see the command when an async check
        /// replaces it or sets it to null.
        /// </summary>
        [Reactive] public ICommand ShowHearingFitnessCommand { get; private set; }
        [Reactive] public ICommand ShowInAppNotificationsCommand { get; private set; }
        /// <summary>
        /// Set only in the constructor and left null when the local remote assistance toggle is
        /// off.
        /// </summary>
        public ICommand ShowRemoteAssistanceCommand { get; }
        public ICommand ShowHelpAndSupportCommand { get; }
        public ICommand ShowMyProfileCommand { get; }
        public ICommand ShowAppInfoCommand { get; }
        public ICommand ShowShowroomCommand { get; }
        public ICommand ShowNotificationsManagementCommand { get; }
        /// <summary>
        /// Each loading flag is fed by WithIsExecutingProperty and is true while its command runs.
        /// </summary>
        [ObservableAsProperty] public bool HelpAndSupportLoading { get; }
        [ObservableAsProperty] public bool RemoteAssistanceLoading { get; }
        [ObservableAsProperty] public bool HearingFitnessLoading { get; }
        public IAlertBarViewModel AlertBarViewModel { get; }

        public MenuMoreViewModel(
            IMenuMoreFlow menuMoreFlow,
            ILocalFeatureToggles localFeatureToggles,
            IFeatureToggleService featureToggleService,
            IAlertBarViewModelBuilder alertBarViewModelBuilder,
            IPerformanceMeasurementService performanceMeasurementService)
        {
            _menuMoreFlow = menuMoreFlow;
            _featureToggleService = featureToggleService;
            _performanceMeasurementService = performanceMeasurementService;
            if (localFeatureToggles.IsRemoteAssistanceEnabled)
            {
                ShowRemoteAssistanceCommand = ReactiveCommand.CreateFromTask(menuMoreFlow.GoToRemoteAssistanceAsync)
                    .WithExecutionBlocker(this)
                    .WithIsExecutingProperty(this, vm => vm.RemoteAssistanceLoading);
            }

            if (menuMoreFlow.IsShowroomEnabled)
            {
                // The showroom command has no execution blocker or loading flag, unlike the other
                // commands.
                ShowShowroomCommand = ReactiveCommand.CreateFromTask(menuMoreFlow.GoToShowroomAsync);
            }

            ShowHelpAndSupportCommand = ReactiveCommand.CreateFromTask(menuMoreFlow.GoToHelpAndSupportAsync)
                .WithExecutionBlocker(this)
                .WithIsExecutingProperty(this, vm => vm.HelpAndSupportLoading);

            ShowMyProfileCommand = ReactiveCommand.CreateFromTask(menuMoreFlow.GoToMyProfileAsync).WithExecutionBlocker(this);

            ShowAppInfoCommand = ReactiveCommand.CreateFromTask(menuMoreFlow.GoToAppInfoAsync).WithExecutionBlocker(this);

            ShowNotificationsManagementCommand = ReactiveCommand.CreateFromTask(menuMoreFlow.GoToNotificationsManagementAsync).WithExecutionBlocker(this);
            
            // The async checks run here, so the hearing fitness and notifications commands may
            // stay null until their results arrive.
            RefreshSubscriptions();

            AlertBarViewModel = alertBarViewModelBuilder.Build();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Disposing the subscriptions stops pending check results from setting commands on a
            // disposed view model.
            _subscriptions.Dispose();
        }

        public void OnNavigatedTo()
        {
            RefreshSubscriptions();
        }

        private void RefreshSubscriptions()
        {
            _subscriptions.Add(RefreshInAppNotificationsVisibility());

            _subscriptions.Add(RefreshHearingFitnessVisibility());
        }

        private IDisposable RefreshHearingFitnessVisibility()
        {
            // FirstAsync takes only the current support value on each refresh; later changes apply
            // only on the next navigation.
            return _menuMoreFlow.IsHearingFitnessSupported
                .FirstAsync()
                .Subscribe(isSupported =>
                {
                    if (isSupported)
                    {
                        ShowHearingFitnessCommand = ReactiveCommand.CreateFromTask(() =>
                            {
                                // Starts or continues the hearing fitness performance measurement
                                // before navigating, so the navigation falls within it.
                                _performanceMeasurementService.StartOrContinueMeasurement("UX.HearingFitness", HearingFitnessLogpointsConstants.OperationId);

                                return _menuMoreFlow.GoToHearingFitnessAsync();
                            })
                            .WithExecutionBlocker(this)
                            .WithIsExecutingProperty(this, vm => vm.HearingFitnessLoading);
                    }
                    else
                    {
                        ShowHearingFitnessCommand = null;
                    }
                });
        }

        private IDisposable RefreshInAppNotificationsVisibility()
        {
            // FromAsync runs the feature toggle check once per refresh and passes its result to
            // the overload below.
            return Observable.FromAsync(_featureToggleService.IsNotificationsFeatureEnabled)
                .Subscribe(RefreshInAppNotificationsVisibility);
        }

        private void RefreshInAppNotificationsVisibility(bool isEnabled)
        {
            // A true result always creates a new command, and false clears it to null.
            ShowInAppNotificationsCommand = isEnabled
                ? ReactiveCommand.CreateFromTask(_menuMoreFlow.GoToInAppNotificationsAsync).WithExecutionBlocker(this)
                : null;
        }
    }
}
