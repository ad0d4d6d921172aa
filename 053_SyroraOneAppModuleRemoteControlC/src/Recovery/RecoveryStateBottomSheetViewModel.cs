using System.Windows.Input;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.Wfu;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Recovery;

/// <summary>
/// The sheet telling that the fitting of a hearing aid (the side given) has to be recovered; recover starts the
/// firmware update flow, which restores the fitting.
/// </summary>
public sealed class RecoveryStateBottomSheetViewModel : ReactiveObject, INavigationAware<Side>
{
    public RecoveryStateBottomSheetViewModel(IWfuFacade wfuFacade, BottomSheetFlow flow)
    {
        RecoverCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await flow.CleanupAsync();
            await wfuFacade.Start(new WfuParameter(ShouldSkipRecoveryWarning: true));
        });
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    [Reactive]
    public Side Side { get; private set; } = Side.All;

    public ICommand RecoverCommand { get; }

    public ICommand GoBackCommand { get; }

    public void HandleInputParameter(Side parameter) => Side = parameter;
}
