/*
 * Shown after a successful update, this view model shows the release notes from the flow's
 * availability content and moves the flow forward on continue.
 */
using System.Windows.Input;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
///     View model for WFU successful update.
/// </summary>
public sealed class UpdateSuccessViewModel : ReactiveObject
{
    public UpdateSuccessViewModel(IWfuFlow wfuFlow)
    {
        ReleaseNotes = wfuFlow.Context.AvailabilityContent.ReleaseNotes;
        ContinueCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoNextAsync);
    }

    public string ReleaseNotes { get; }

    public ICommand ContinueCommand { get; }
}
