/*
 * Holds one modulation type the sheet lists; the sheet's view model sets its selected and loading
 * flags, which raise change notifications for the bindings.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;

/// <summary>One modulation of the tinnitus sound the sheet offers.</summary>
public sealed class TinnitusModulationItem : ReactiveObject
{
    public TinnitusModulationItem(TinnitusModulationType type)
    {
        Type = type;
    }

    public TinnitusModulationType Type { get; }

    [Reactive]
    public bool IsSelected { get; set; }

    [Reactive]
    public bool IsLoading { get; set; }
}
