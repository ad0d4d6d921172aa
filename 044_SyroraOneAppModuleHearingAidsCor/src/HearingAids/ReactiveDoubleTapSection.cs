/*
 * Keeps the double-tap settings for the left and right side in two reactive properties, each
 * holding an immutable record, so a change means assigning a new record and observers see one
 * notification per replacement.
 */
using System.Reactive;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids;

public sealed record DoubleTapSectionVisibility(
    bool ShowLeftSection,
    bool ShowRightSection)
{
    /// <summary>
    /// True when at least one side is shown; false only when both are hidden.
    /// </summary>
    public bool ShowSection => ShowLeftSection || ShowRightSection;
}

public sealed record DoubleTapSectionValues(
    UserInterfaceConfigurationEnums.UserInterfaceAction LeftValue,
    UserInterfaceConfigurationEnums.UserInterfaceAction RightValue) : ReactiveRecord;

public sealed class ReactiveDoubleTapSection : ReactiveObject
{
    [Reactive] public DoubleTapSectionVisibility Visibility { get; set; }

    [Reactive] public DoubleTapSectionValues Values { get; set; }

    public ReactiveDoubleTapSection()
    {
        // Starts with both sides hidden and both actions None, so neither property is null before
        // its first assignment.
        Visibility = new DoubleTapSectionVisibility(false, false);
        Values = new DoubleTapSectionValues(
            UserInterfaceConfigurationEnums.UserInterfaceAction.None,
            UserInterfaceConfigurationEnums.UserInterfaceAction.None);
    }
}
