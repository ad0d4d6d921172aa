/*
 * Enumerations that name where remote control changes and volumes came from. Each uses the default
 * int values, counted from zero in the order declared, so inserting or reordering members shifts
 * the numbers of the members that follow.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

/// <summary>
/// NotDescribed has value 0, so an unset TriggerSource field defaults to it.
/// </summary>
public enum TriggerSource
{
    NotDescribed,
    AppSlider,
    AppButton,
    External,
    StoredValue ,
    Wearable,
    AndroidNotificationBar,
    TinnitusReminder
}

/// <summary>
/// Unknown is value 2, so default(ActiveTvaOrEduMicChangedEventSource) is DeviceList.
/// </summary>
public enum ActiveTvaOrEduMicChangedEventSource
{
    DeviceList,
    External,
    Unknown
}

public enum PhoneMicChangedTriggerSource
{
    App,
    HiConnectToApp,
    Wearable
}

public enum StreamingChangedTriggerSource
{
    StateChanged,
    HiConnectToApp
}

public enum VolumeSource
{
    Main,
    Streaming,
    Tinnitus
}

public enum BoosterChangedTriggerSource
{
     App,
     HiConnectToApp,
     Wearable,
    ProgramSlider
}

public enum ProgramChangeTriggerSource
{
     External,
     AppList,
     AppArrows,
     Wearable,
     AndroidNotificationBar,
    UserInteraction
}

public enum ProgramsChangedTriggerSource
{
     StateChanged,
     HiConnectToApp
}

/// <summary>
/// Unknown is the last member, with value 7, so default(MuteTriggerSource) is AppTap rather than
/// Unknown.
/// </summary>
public enum MuteTriggerSource
{
     AppTap,
     AppSlide,
     AppLongPress,
     External,
     QuickMute,
     Wearable,
     AndroidNotificationBar,
    Unknown
}
