/*
 * Home screen of the troubleshooting, where every topic gets its command at construction. Group
 * topics go through Group, which navigates with Flow.GoToGroupAsync, and single-screen topics
 * through Solution, which uses Flow.GoToSolutionAsync. Three visibility flags are computed from
 * the session tracker's current state each time they are read. They raise no change notifications,
 * so a bound view sees new values only when it reads them again.
 */
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

/// <summary>
/// The troubleshooting topics: each opens its issue's solutions or its screen. The one-aid-not-streaming topic is
/// shown for two aids, program jumping with paired aids, the zinc-air battery topics for disposable batteries.
/// </summary>
public sealed class RootTroubleshootingViewModel : TroubleshootingStepViewModel
{
    private readonly ISessionStateTracker _sessionStateTracker;

    public RootTroubleshootingViewModel(ITroubleshootingFlow flow, ISessionStateTracker sessionStateTracker) : base(flow)
    {
        _sessionStateTracker = sessionStateTracker;
        // Group and Solution use the base's Flow, which the base constructor has set before this
        // body runs. Each call captures its argument, so every command always goes to the value it
        // was built with.
        GeneralConnectivityCommand = Group(TroubleshootingSolutionsGroup.GeneralConnectivityIssues);
        RepeatingSteamingBreaksCommand = Group(TroubleshootingSolutionsGroup.RepeatingStreamingBreaks);
        OneHearingAidDisconnectedCommand = Group(TroubleshootingSolutionsGroup.OneHearingAidDisconnectedFromTheApp);
        OneHearingAidNotStreamingCommand = Group(TroubleshootingSolutionsGroup.OneHearingAidNotStreaming);
        PhoneInterruptTvCommand = Group(TroubleshootingSolutionsGroup.PhoneInterruptsTV);
        TvSoundsOffOnCommand = Group(TroubleshootingSolutionsGroup.TvSoundsOffOn);
        TvSoundTooLoudCommand = Group(TroubleshootingSolutionsGroup.TvSoundTooLoud);
        AppSwitchingProgramsCommand = Group(TroubleshootingSolutionsGroup.AppSwitchingPrograms);
        ConnectToTvSetCommand = Solution(TroubleshootingSolution.ConnectToTvSet);
        PairTvaWithHearingAidsCommand = Solution(TroubleshootingSolution.PairTvaWithHearingAids);
        BatteriesHowToHandleNewBatteries = Solution(TroubleshootingSolution.BatteryHowToHandleNew);
        BatteriesHowToImproveReadings = Solution(TroubleshootingSolution.BatteryHowToImproveReadings);
        BatteriesHowToExtendLife = Solution(TroubleshootingSolution.BatteryHowToExtendLife);
    }

    public ICommand GeneralConnectivityCommand { get; }
    public ICommand RepeatingSteamingBreaksCommand { get; }
    public ICommand OneHearingAidDisconnectedCommand { get; }
    public ICommand OneHearingAidNotStreamingCommand { get; }
    public ICommand PhoneInterruptTvCommand { get; }
    public ICommand TvSoundsOffOnCommand { get; }
    public ICommand TvSoundTooLoudCommand { get; }
    public ICommand AppSwitchingProgramsCommand { get; }
    public ICommand ConnectToTvSetCommand { get; }
    public ICommand PairTvaWithHearingAidsCommand { get; }
    public ICommand BatteriesHowToHandleNewBatteries { get; }
    public ICommand BatteriesHowToImproveReadings { get; }
    public ICommand BatteriesHowToExtendLife { get; }

    /// <summary>
    /// True exactly when IsBinaural() on the current state is true; the state is fetched anew on
    /// every read.
    /// </summary>
    public bool IsDrunkBrotherSolutionVisible => _sessionStateTracker.CurrentState.IsBinaural();

    /// <summary>
    /// With no selected instruments the ?. yields null, and null == true is false, so the flag is
    /// false. It is true only when HasAnyHi is true.
    /// </summary>
    public bool IsJumpingProgramsVisible =>
        _sessionStateTracker.CurrentState.SelectedHearingInstruments?.HasAnyHi == true;

    /// <summary>
    /// Only Disposable shows these topics; Rechargeable, Mixed or a null battery type hide them.
    /// </summary>
    public bool IsZnAirBatteriesVisible =>
        _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType() == BatteryType.Disposable;

    private ICommand Group(TroubleshootingSolutionsGroup group) =>
        ReactiveCommand.CreateFromTask(() => Flow.GoToGroupAsync(group));

    private ICommand Solution(TroubleshootingSolution solution) =>
        ReactiveCommand.CreateFromTask(() => Flow.GoToSolutionAsync(solution));
}
