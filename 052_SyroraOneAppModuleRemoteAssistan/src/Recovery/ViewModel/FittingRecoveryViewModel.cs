/*
 * Backs the fitting recovery screen. It mirrors the recovery manager's state stream into
 * GeneralRecoveryState on the main thread, and it shows a timed progress value while a recovery
 * attempt runs. A recovery attempt starts on navigation and again on try-again, and each start
 * resets the progress. Both the success and leave commands clear the recovery pages through the
 * flow. Dispose ends both subscriptions.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.Recovery.Flow;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Recovery.ViewModel
{
    public sealed class FittingRecoveryViewModel : ReactiveObject, IDisposable, INavigationAware
    {
        private readonly IFittingRecoveryManager _fittingRecoveryManager;
        private readonly IDisposable _recoveryStatesSubscription;
        private IDisposable _progressSubscription;
        
        public FittingRecoveryViewModel(ISessionStateTracker sessionStateTracker, IFittingRecoveryFlow fittingRecoveryFlow, IFittingRecoveryManager fittingRecoveryManager)
        {
            _fittingRecoveryManager = fittingRecoveryManager;
            SuccessOkCommand = ReactiveCommand.CreateFromTask(fittingRecoveryFlow.ClearFlowAsync);
            FailureLeaveCommand = ReactiveCommand.CreateFromTask(fittingRecoveryFlow.ClearFlowAsync);
            FailureTryAgainCommand = ReactiveCommand.Create(StartRecoveryProcess);
            // Empty when there is no single selected instrument.
            HearingAidsName = sessionStateTracker.CurrentState.GetSingleSelectedInstrument()?.Name ?? String.Empty;
            GeneralRecoveryState = new GeneralRecoveryState();
            // This subscription lives for the whole view model and is disposed only in Dispose.
            _recoveryStatesSubscription = _fittingRecoveryManager.FittingRecoveryStateObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(state => GeneralRecoveryState = state)
                .Subscribe();
        }
        
        public ICommand SuccessOkCommand { get; }

        public ICommand FailureTryAgainCommand { get; }

        public ICommand FailureLeaveCommand { get; }
        
        public string HearingAidsName { get; }
        
        [Reactive]
        public GeneralRecoveryState GeneralRecoveryState { get; set; } 
        
        [Reactive]
        public int RecoveryProgress { get; set; } 
        
        public void OnNavigatedTo()
        {
            StartRecoveryProcess();
        }
        
        private void StartRecoveryProcess()
        {
            // The attempt is started without awaiting its result, and the progress counter is
            // reset right after.
            _fittingRecoveryManager.StartFittingRecoveryAsync();
            RecoveryProgress = 0;
            
            // Disposing the previous timer first prevents overlapping timers on try-again, since
            // two timers would otherwise both add to the same value.
            _progressSubscription?.Dispose();
            // The value rises by one every 500 ms and stops after reaching 99, about 49.5 seconds
            // from a reset. It never reaches 100 from the timer alone.
            _progressSubscription = Observable
                .Interval(TimeSpan.FromMilliseconds(500))
                .TakeWhile(progress => RecoveryProgress < 99)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => RecoveryProgress = RecoveryProgress + 1);
            
        }
        
        public void Dispose()
        {
            // Ends the state and progress subscriptions.
            _recoveryStatesSubscription.Dispose();
            _progressSubscription?.Dispose();
        }
    }
}
