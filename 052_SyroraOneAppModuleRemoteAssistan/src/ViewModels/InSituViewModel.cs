/*
 * Closes the in-situ popup through the visit flow, either when the user runs the close command or
 * automatically once the exam state tracker reports Idle. The idle subscription starts in the
 * constructor and is disposed in BeforeNavigatedFrom, so leaving the page stops the automatic
 * close, and the navigation parameter is stored in CorruptedHi.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.InSitu;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

public class InSituViewModel : ReactiveObject, INavigationAware<bool>
{
    private IDisposable? _inSituIdleSubscription;
    [Reactive] 
    public bool CorruptedHi { get; set; }


    public InSituViewModel(IInSituExamStateTracker inSituExamStateTracker, IVisitFlow visitFlow)
    {
        // Only the Idle state passes the filter, and the close call is scheduled on the main
        // thread scheduler.
        _inSituIdleSubscription = inSituExamStateTracker.Where(status => status == InSituExamState.Idle)
                                                        .ObserveOn(RxApp.MainThreadScheduler)
                                                        .Subscribe(_ => visitFlow.ClosePopupAsync());

        ClosePopUpCommand = ReactiveCommand.CreateFromTask(() => visitFlow.ClosePopupAsync());
    }

    public ICommand ClosePopUpCommand { get; }

    public void HandleInputParameter(bool param)
    {
        CorruptedHi = param;
    }
    public void BeforeNavigatedFrom()
    {
        _inSituIdleSubscription?.Dispose();
    }
}
