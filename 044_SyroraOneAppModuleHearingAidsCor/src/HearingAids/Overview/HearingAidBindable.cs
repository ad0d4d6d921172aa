using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;

/// <summary>
/// One hearing aid as the overview shows it: connection state, name and model, battery level and time left.
/// </summary>
public sealed class HearingAidBindable : ReactiveObject
{
    [Reactive] public HiState State { get; set; } = HiState.Unpaired;

    [Reactive] public string? Name { get; set; }

    [Reactive] public string? Model { get; set; }

    [Reactive] public Percentage? BatteryLevel { get; set; }

    [Reactive] public TimeSpan? BatteryTimeLeft { get; set; }

    public bool IsPaired() => State != HiState.Unpaired;
}
