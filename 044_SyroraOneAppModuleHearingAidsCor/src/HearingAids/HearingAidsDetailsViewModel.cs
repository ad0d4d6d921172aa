/*
 * Builds a read-only details screen for the selected left and right hearing instruments. It shows
 * each side's model, firmware revision and serial number, with a flag marking which sides are
 * present. Values are read once from the session's current state in the constructor, so later
 * session changes are not reflected. It also provides a back command that delegates to navigation
 * and an alert bar built once.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;
using ReactiveUI;
using System.Windows.Input;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids;

public sealed class HearingAidsDetailsViewModel : ReactiveObject, IContainBackButton, IContainAlertBar
{
    public IAlertBarViewModel AlertBarViewModel { get; }
    public ICommand GoBackCommand { get; }
    public string? LeftHiModel { get; }
    public string? RightHiModel { get; }
    public string? LeftHiFirmware { get; }
    public string? RightHiFirmware { get; }
    public string? LeftHiSerialNumber { get; }
    public string? RightHiSerialNumber { get; }
    public bool LeftPresent { get; }
    public bool RightPresent { get; }
    
    public HearingAidsDetailsViewModel(IEntryPointNavigationFlow navigation,
        ISessionStateTracker hiSessionStateTracker,
        IAlertBarViewModelBuilder alertBarViewModelBuilder)
    {
        // The command wraps the navigation's GoBack task, so the command stays busy until
        // navigation completes.
        GoBackCommand = ReactiveCommand.CreateFromTask(navigation.GoBack);

        // For a side with no selected instrument, its model, firmware and serial stay null and its
        // Present flag stays false.
        var leftHi = hiSessionStateTracker.CurrentState.SelectedHearingInstruments.Left;
        if (leftHi != null)
        {
            LeftHiModel = leftHi.Model;
            // The firmware shown is the software revision string from the instrument's
            // identification data.
            LeftHiFirmware = leftHi.IdentificationData.SoftwareRevisionString;
            LeftHiSerialNumber = leftHi.GetSerialNumber();
            LeftPresent = true;
        }

        var rightHi = hiSessionStateTracker.CurrentState.SelectedHearingInstruments.Right;
        if (rightHi != null)
        {
            RightHiModel = rightHi.Model;
            RightHiFirmware = rightHi.IdentificationData.SoftwareRevisionString;
            RightHiSerialNumber = rightHi.GetSerialNumber();
            RightPresent = true;
        }
        
        AlertBarViewModel = alertBarViewModelBuilder.Build();
    }
}
