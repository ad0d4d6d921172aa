using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;

/// <summary>
/// The hearing aids overview state that HearingAidsStatusMonitor keeps up to date, one side each, for the views to bind.
/// </summary>
public sealed class HearingAidsBindable : ReactiveObject
{
    public HearingAidBindable Left { get; } = new();

    public HearingAidBindable Right { get; } = new();

    [Reactive] public string Name { get; set; } = string.Empty;

    [Reactive] public bool AnyHiPaired { get; set; }

    [Reactive] public bool AnyHiIncompatible { get; set; }

    [Reactive] public bool BatteryTimeSupported { get; set; }
}
