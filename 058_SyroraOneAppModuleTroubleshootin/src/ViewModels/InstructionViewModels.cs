/*
 * Thirteen step screens whose view models add nothing to TroubleshootingStepViewModel: each
 * constructor only forwards the flow to the base, which keeps it as Flow and builds GoBackCommand
 * from its GoBackAsync. Their members are therefore identical, and only the type tells one screen
 * from another.
 */
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

// Screens that only show instructions (their pages hold the text): going back is their only action.

public sealed class Follow3RulesViewModel : TroubleshootingStepViewModel
{
    /// <summary>
    /// Nothing is stored here: the flow reaches the base only, and the base's GoBackCommand is the
    /// single bindable command.
    /// </summary>
    public Follow3RulesViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class RestartMobileDeviceViewModel : TroubleshootingStepViewModel
{
    public RestartMobileDeviceViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class TurnOffBluetoothInAllNearbyDevicesViewModel : TroubleshootingStepViewModel
{
    public TurnOffBluetoothInAllNearbyDevicesViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class TurnOffBluetoothInOtherNearbyPhonesViewModel : TroubleshootingStepViewModel
{
    public TurnOffBluetoothInOtherNearbyPhonesViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class PlaySoundViewModel : TroubleshootingStepViewModel
{
    public PlaySoundViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class TurnOffWiFiViewModel : TroubleshootingStepViewModel
{
    public TurnOffWiFiViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class CloseAppViewModel : TroubleshootingStepViewModel
{
    public CloseAppViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class PutTvaCloserToHearingAidsViewModel : TroubleshootingStepViewModel
{
    public PutTvaCloserToHearingAidsViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class PutSilentModeViewModel : TroubleshootingStepViewModel
{
    public PutSilentModeViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class ContactHcpViewModel : TroubleshootingStepViewModel
{
    /// <summary>
    /// Unlike the view models that end with an outcome, this one offers no finish command, so
    /// leaving the screen goes back through the flow.
    /// </summary>
    public ContactHcpViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

/// <summary>
/// The three battery screens follow the same shape: the flow alone, with no state read from the
/// session.
/// </summary>
public sealed class BatteryHowToHandleNewViewModel : TroubleshootingStepViewModel
{
    public BatteryHowToHandleNewViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class BatteryHowToImproveReadingsViewModel : TroubleshootingStepViewModel
{
    public BatteryHowToImproveReadingsViewModel(ITroubleshootingFlow flow) : base(flow) { }
}

public sealed class BatteryHowToExtendLifeViewModel : TroubleshootingStepViewModel
{
    public BatteryHowToExtendLifeViewModel(ITroubleshootingFlow flow) : base(flow) { }
}
