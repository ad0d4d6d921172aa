/*
 * The join flow opens this page when scanning is not allowed. The page calls the join flow's
 * GoBackAsync once the streaming state shows no phone streaming on either side.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class AuracastTurnOffSoundsViewModel : OneAppViewModel, INavigationAware
{
    public ICommand GoBackCommand { get; }

    public AuracastTurnOffSoundsViewModel(IAuracastJoinFlow auracastJoinFlow, IStreamingStateManager streamingStateManager)
    {
        // Going back runs the join flow's CleanupAsync, which disposes its watches and removes the
        // pages under its tag, this one included.
        GoBackCommand = ReactiveCommand.CreateFromTask(auracastJoinFlow.CleanupAsync);

        streamingStateManager.StreamingStateStream
            .DistinctUntilChanged()
            .Where(state => !state.IsPhoneStreamingActiveOnAnySide())
            .Do(_ => auracastJoinFlow.GoBackAsync())
            .Subscribe()
            .DisposeWith(Subscriptions);
    }
}
