/*
 * Builds the list of modulation items once and keeps the running modulation marked, taking it from
 * the manager's current value and then its stream. Choosing an item sets the modulation on the
 * aids and marks it only when the manager reports success, with loading flags set for the duration
 * of the call.
 */
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;

/// <summary>
/// The tinnitus modulation sheet: the modulations the hearing aids offer (off only where they support turning it
/// off), the one they run, and choosing another.
/// </summary>
public sealed class TinnitusModulationViewModel : OneAppViewModel
{
    /// <summary>
    /// Order in which the sheet lists the modulations; the learn-more page counts its entries other
    /// than Off.
    /// </summary>
    internal static readonly TinnitusModulationType[] OfferedModulations =
    {
        TinnitusModulationType.Off,
        TinnitusModulationType.Tranquil,
        TinnitusModulationType.Mild,
        TinnitusModulationType.Spirited,
        TinnitusModulationType.Bustling
    };

    private readonly ITinnitusModulationManager _modulationManager;

    public TinnitusModulationViewModel(ITinnitusModulationManager modulationManager, BottomSheetFlow flow)
    {
        _modulationManager = modulationManager;
        // Off is kept only when the aids support turning modulation off, so the list has 4 or 5
        // items.
        Modulations = OfferedModulations
            .Where(type => type != TinnitusModulationType.Off || modulationManager.IsTurningModulationOffSupported())
            .Select(type => new TinnitusModulationItem(type))
            .ToList();

        ToggleModulationCommand = ReactiveCommand.CreateFromTask<TinnitusModulationItem>(SelectAsync);
        LearnMoreCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<TinnitusLearnMoreViewModel>);

        // Starting with CurrentModulation shows the running modulation at once; null values are
        // skipped, leaving the last selection in place.
        modulationManager.ModulationStream
            .StartWith(modulationManager.CurrentModulation)
            .Where(modulation => modulation != null)
            .Subscribe(modulation => Select(modulation.ModulationType))
            .DisposeWith(Subscriptions);
    }

    public IReadOnlyList<TinnitusModulationItem> Modulations { get; }

    [Reactive]
    public TinnitusModulationItem SelectedModulation { get; private set; }

    [Reactive]
    public bool IsModulationLoading { get; private set; }

    public ICommand ToggleModulationCommand { get; }

    public ICommand LearnMoreCommand { get; }

    private async Task SelectAsync(TinnitusModulationItem item)
    {
        // Items are the instances in Modulations, so the reference check skips a tap on the one
        // already selected.
        if (item == null || item == SelectedModulation)
        {
            return;
        }

        IsModulationLoading = true;
        item.IsLoading = true;
        try
        {
            // A false result leaves the previous selection; the finally block clears both loading
            // flags even when the call throws.
            if (await _modulationManager.SetModulationAsync(item.Type))
            {
                Select(item.Type);
            }
        }
        finally
        {
            item.IsLoading = false;
            IsModulationLoading = false;
        }
    }

    private void Select(TinnitusModulationType type)
    {
        foreach (var modulation in Modulations)
        {
            modulation.IsSelected = modulation.Type == type;
        }

        // Null when the type is not in the list, for example Off when the aids do not support
        // turning it off.
        SelectedModulation = Modulations.FirstOrDefault(m => m.IsSelected);
    }
}
