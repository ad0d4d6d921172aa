using System.Reactive;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids;

/// <summary>
/// Shown instead of the hearing aid details or the battery notification settings while no hearing aid is paired;
/// the source tells which screen the user was trying to reach, and pairing starts from here.
/// </summary>
public sealed class UnpairedHearingAidsViewModel : ReactiveObject, INavigationAware<UnpairedHearingAidsSource>
{
    private readonly ILocalizer _localizer;

    public UnpairedHearingAidsViewModel(IEntryPointNavigationFlow entryPointNavigationFlow, ILocalizer localizer)
    {
        _localizer = localizer;
        PairCommand = ReactiveCommand.CreateFromTask(() => entryPointNavigationFlow.GoToPairingFlow());
    }

    [Reactive] public string Title { get; private set; } = string.Empty;

    [Reactive] public string Description { get; private set; } = string.Empty;

    public ICommand PairCommand { get; }

    public void HandleInputParameter(UnpairedHearingAidsSource source)
    {
        Title = _localizer.GetString(source == UnpairedHearingAidsSource.BatteryNotificationSettings
            ? "HearingAids_Common_BatteryNotificationSettings"
            : "HearingAids_Common_HearingAidsTitle");
        Description = _localizer.GetString(source == UnpairedHearingAidsSource.BatteryNotificationSettings
            ? "HearingAids_UnpairedHearingAidsBatteryNotification_Description"
            : "HearingAids_UnpairedHearingAids_Description");
    }
}
