/*
 * Maps a bound troubleshooting solution value to the automation id of that solution's arrow list
 * element on the solutions group page, so each row gets its own id. The binding engine calls
 * Convert once per bound value. The converter keeps no state, so one instance can serve any number
 * of bindings. It works in one direction only: ConvertBack always throws NotSupportedException. A
 * solution with no arm throws instead of producing a blank id, so an unmapped value shows up as an
 * exception during binding rather than as an element without an id.
 */
using System.Globalization;
using Syrora.OneApp.Lib.UI.AutomationIds;
using Syrora.OneApp.Module.Contracts.Troubleshooting;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Converters;

/// <summary>
/// Converts a <see cref="TroubleshootingSolution"/> enum value to the corresponding arrow list element automation id.
/// </summary>
public class TroubleshootingSolutionToAutomationIdConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The object is first unboxed to a nullable enum, so a null binding value becomes a null
        // TroubleshootingSolution? and falls through to the discard arm, throwing
        // ArgumentOutOfRangeException. A value of an unrelated type, such as a string, fails at
        // the cast with InvalidCastException before any arm is tested. Each iOS and Android
        // variant gets its own id, although the display-text converter gives both the same title.
        // TurnBluetoothOffAndOn, UnpairHearingAids and ContactHcp have arms in the display-text
        // converter but not here, so binding any of them to this converter throws. The same
        // happens for an integer cast to the enum that matches no named member.
        string automationId = ((TroubleshootingSolution?)value) switch
        {
            TroubleshootingSolution.ClearBluetoothCache => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageClearBluetoothCacheArrowListElement,
            TroubleshootingSolution.PairAgainYourHearingAids_iOS => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPagePairAgainYourHearingAidsIosArrowListElement,
            TroubleshootingSolution.PairAgainYourHearingAids_Android => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPagePairAgainYourHearingAidsAndroidArrowListElement,
            TroubleshootingSolution.CheckTheBatteries => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageCheckTheBatteriesArrowListElement,
            TroubleshootingSolution.ContactSupport => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageContactSupportArrowListElement,
            TroubleshootingSolution.TryWithoutHearingAids => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageTryWithoutHearingAidsArrowListElement,
            TroubleshootingSolution.Follow3Rules => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageFollow3RulesArrowListElement,
            TroubleshootingSolution.TurnOffWiFi => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageTurnOffWiFiArrowListElement,
            TroubleshootingSolution.CheckForMobileDeviceUpdates => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageCheckForMobileDeviceUpdatesArrowListElement,
            TroubleshootingSolution.RestartYourHearingAids => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageRestartYourHearingAidsArrowListElement,
            TroubleshootingSolution.RestartTheApp => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageRestartTheAppArrowListElement,
            TroubleshootingSolution.RestartYourMobileDevice => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageRestartYourMobileDeviceArrowListElement,
            TroubleshootingSolution.TurnOffAllOtherBluetoothDevices => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageTurnOffAllOtherBluetoothDevicesArrowListElement,
            TroubleshootingSolution.TurnOffBluetoothInAllNearbyDevices => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageTurnOffBluetoothInAllNearbyDevicesArrowListElement,
            TroubleshootingSolution.TurnOffBluetoothInOtherNearbyPhones => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageTurnOffBluetoothInOtherNearbyPhonesArrowListElement,
            TroubleshootingSolution.PlaySound => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPagePlaySoundArrowListElement,
            TroubleshootingSolution.DisablePhoneSystemSounds => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageDisablePhoneSystemSoundsArrowListElement,
            TroubleshootingSolution.PutTvaCloserToHearingAids => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPagePutTvaCloserToHearingAidsArrowListElement,
            TroubleshootingSolution.CloseApp => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageCloseAppArrowListElement,
            TroubleshootingSolution.PairTvaWithHearingAidsAgain => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPagePairTvaWithHearingAidsAgainArrowListElement,
            TroubleshootingSolution.PutSilentMode => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPagePutSilentModeArrowListElement,
            TroubleshootingSolution.ReconnectHearingAids => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageReconnectHearingAidsArrowListElement,
            TroubleshootingSolution.RemovePairingWithOtherDevices => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageRemovePairingWithOtherDevicesArrowListElement,
            TroubleshootingSolution.RemoveOtherBluetoothConnections => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageRemoveOtherBluetoothConnectionsArrowListElement,
            TroubleshootingSolution.Use1HearingAid => AutomationId.TroubleshootingTroubleshootingSolutionsGroupPageUse1HearingAidArrowListElement,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };
        
        // This line is reached only when an arm matched, because every other input has already
        // thrown inside the switch expression. The string is returned as object to satisfy the
        // converter signature.
        return automationId;
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException($"One way converter");
}
