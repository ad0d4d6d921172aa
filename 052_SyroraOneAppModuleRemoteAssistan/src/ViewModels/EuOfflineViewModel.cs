using System;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using Syrora.OneApp.Module.RemoteAssistance.Core.Models;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

/// <summary>
/// The wearer's own connection is lost: reconnecting is shown first; once the waiting time has
/// passed the connection counts as lost and the visit can be ended (before the visit, left).
/// </summary>
public class EuOfflineViewModel : ReactiveObject, INavigationAware<EuOfflineParameter>
{
    /// <summary>
    /// How long reconnecting is shown before the connection counts as lost.
    /// </summary>
    public static readonly TimeSpan WaitingTime = TimeSpan.FromSeconds(30);

    private IDisposable? _waitingSubscription;

    public EuOfflineViewModel(IVisitFlow visitFlow)
    {
        EndVisitCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await visitFlow.ClosePopupAsync();
            await visitFlow.GoNextAsync();
        });
    }

    [Reactive] public bool WaitingTimePassed { get; private set; }

    [Reactive] public bool InSituMode { get; private set; }

    [Reactive] public bool BeforeVisit { get; private set; }

    public ICommand EndVisitCommand { get; }

    public void HandleInputParameter(EuOfflineParameter param)
    {
        InSituMode = param.IsInSituMode;
        BeforeVisit = !param.IsVisitStarted;
        WaitingTimePassed = false;
        _waitingSubscription?.Dispose();
        _waitingSubscription = Observable.Timer(WaitingTime, RxApp.TaskpoolScheduler)
                                         .ObserveOn(RxApp.MainThreadScheduler)
                                         .Subscribe(_ => WaitingTimePassed = true);
    }

    public void BeforeNavigatedFrom()
    {
        _waitingSubscription?.Dispose();
    }
}
