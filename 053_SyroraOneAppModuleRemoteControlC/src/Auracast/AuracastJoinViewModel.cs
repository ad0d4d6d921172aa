/*
 * Shows one Auracast source on the join page and lets the user sync to it or go back. The source
 * arrives as the navigation parameter that the join flow's OpenJoinPageAsync passes.
 */
using System.Reactive;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class AuracastJoinViewModel : OneAppViewModel, INavigationAware<AuracastSource>
{
    private readonly IAuracastJoinFlow _auracastJoinFlow;
    private readonly IAuracastManager _auracastManager;
    private readonly IAuracastStateFlow _auracastStateFlow;
    [Reactive] public AuracastSource? AuracastSource { get; set; }
    public ICommand GoBackCommand { get; }
    public ICommand JoinCommand { get; }


    public AuracastJoinViewModel(IAuracastJoinFlow auracastJoinFlow, IAuracastStateFlow auracastStateFlow, IAuracastManager auracastManager)
    {
        _auracastJoinFlow = auracastJoinFlow;
        _auracastManager = auracastManager;
        _auracastStateFlow = auracastStateFlow;
        GoBackCommand = ReactiveCommand.CreateFromTask(_auracastJoinFlow.GoBackAsync);
        JoinCommand = ReactiveCommand.CreateFromTask(JoinAsync);
    }

    /// <summary>
    /// Does nothing while no source has been handed in. It navigates nowhere itself; leaving this
    /// page is left to the join flow, which watches the Auracast state stream for a connection.
    /// </summary>
    private async Task JoinAsync()
    {
        if (AuracastSource == null)
        {
            return;
        }

        await _auracastManager.SyncToAuracastSourceAsync(AuracastSource);
    }

    public void HandleInputParameter(AuracastSource auracastSource)
    {
        AuracastSource = auracastSource;
    }
}
