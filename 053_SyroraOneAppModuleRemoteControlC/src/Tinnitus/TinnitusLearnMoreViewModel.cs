/*
 * Fills the tinnitus learn-more page once at construction; it has no subscriptions, so later
 * changes are not reflected.
 */
using System.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;

/// <summary>The tinnitus modulation's instruction page: how many modulations there are, and whether off is one.</summary>
public sealed class TinnitusLearnMoreViewModel : ReactiveObject
{
    public TinnitusLearnMoreViewModel(ITinnitusModulationManager modulationManager, BottomSheetFlow flow)
    {
        IsTurningModulationOffSupported = modulationManager.IsTurningModulationOffSupported();
        // Counts the sheet's offered modulations other than Off, which is 4 with the current list,
        // whether or not off is supported.
        NumberOfOptions = TinnitusModulationViewModel.OfferedModulations.Count(type => type != TinnitusModulationType.Off);
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public bool IsTurningModulationOffSupported { get; }

    public int NumberOfOptions { get; }

    public ICommand GoBackCommand { get; }
}
