/*
 * Shown when no newer firmware exists, this view model reports the current software revision of
 * the single selected instrument. Its back command moves the flow forward with GoNextAsync.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
///     View model for WFU update to the latest hearing aid software version.
/// </summary>
public sealed class UpdateNotAvailableViewModel : ReactiveObject, IContainBackButton
{
    public UpdateNotAvailableViewModel(
        IWfuFlow wfuFlow,
        ISessionStateTracker sessionStateTracker
    )
    {
        // CurrentVersion is null when no single instrument is selected.
        CurrentVersion = sessionStateTracker.CurrentState.GetSingleSelectedInstrument()?.FirmwareData.SoftwareRevisionString;
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoNextAsync);
    }

    public string? CurrentVersion { get; }


    public ICommand GoBackCommand { get; }
}
