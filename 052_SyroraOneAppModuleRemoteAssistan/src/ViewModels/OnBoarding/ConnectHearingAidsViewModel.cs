/*
 * Backs the onboarding screen that asks the user to connect hearing aids, turning three user
 * actions into navigation calls on the before-the-visit flow. Going back and continuing without
 * hearing aids go straight to the flow, while reconnect first checks the tracked session state to
 * decide where to go. Each command is wrapped with WithExecutionBlocker(this).
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding;

public class ConnectHearingAidsViewModel : OneAppViewModel, IContainBackButton
{
    public ConnectHearingAidsViewModel(IBeforeTheVisitFlow beforeTheVisitFlow,
        ISessionStateTracker sessionStateTracker)
    {
        GoBackCommand =
            ReactiveCommand.CreateFromTask(() => beforeTheVisitFlow.GoBackAsync()).WithExecutionBlocker(this);
        GoWithoutHearingAidsCommand =
            ReactiveCommand.CreateFromTask(() => beforeTheVisitFlow.GoNextAsync()).WithExecutionBlocker(this);
        // The session state is read each time the command runs, not at construction. If every
        // instrument is connected or only an update is incomplete, the flow moves on; otherwise
        // the Connecting topic opens.
        OpenReconnectCommand = ReactiveCommand
                              .CreateFromTask(() => sessionStateTracker.CurrentState
                                                         .AllInstrumentsConnectedOrIncompleteUpdate()
                                           ? beforeTheVisitFlow.GoNextAsync()
                                           : beforeTheVisitFlow.OpenTopicAsync(BeforeTheVisitTopic.Connecting))
                              .WithExecutionBlocker(this);
    }

    public ICommand GoBackCommand { get; }
    public ICommand OpenReconnectCommand { get; }
    public ICommand GoWithoutHearingAidsCommand { get; }
}
