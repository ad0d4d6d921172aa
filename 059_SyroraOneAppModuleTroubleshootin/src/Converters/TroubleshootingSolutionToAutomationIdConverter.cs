using System.Globalization;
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
        // The cast to a nullable enum lets a null binding value reach the discard arm instead of
        // failing in the cast, so null throws ArgumentOutOfRangeException like any unmapped value.
        // A boxed value of another type still fails the cast with InvalidCastException. Each
        // solution shown on the solutions group page needs its own arm here; values such as
        // TurnBluetoothOnAndOffAgain, UnpairHearingAidsFromMobileDevice and AllowOneAppDataOnTva
        // have display text but no arm, so binding them to this converter throws. The iOS and
        // Android pairing entries map to separate ids even though they share one title, which
        // keeps the two list elements distinguishable to UI tests. Several ids do not mirror the
        // enum member name (CheckPhoneUpdates maps to CheckForMobileDeviceUpdates,
        // TroubleshootShowOtherBluetoothConnections to RemoveOtherBluetoothConnections), so
        // renaming a member does not rename its id.
        string automationId = ((TroubleshootingSolution?)value) switch
        {
            TroubleshootingSolution.ClearBluetoothCache => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_ClearBluetoothCache_ArrowListElement,
            TroubleshootingSolution.PairAgainHearingAidsIos => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_PairAgainYourHearingAids_IosArrowListElement,
            TroubleshootingSolution.PairAgainHearingAidsAndroid => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_PairAgainYourHearingAids_AndroidArrowListElement,
            TroubleshootingSolution.CheckTheBatteries => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_CheckTheBatteries_ArrowListElement,
            TroubleshootingSolution.ContactSupport => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_ContactSupport_ArrowListElement,
            TroubleshootingSolution.TryWithoutHearingAids => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_TryWithoutHearingAids_ArrowListElement,
            TroubleshootingSolution.Follow3rules => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_Follow3Rules_ArrowListElement,
            TroubleshootingSolution.TurnOffWiFi => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_TurnOffWiFi_ArrowListElement,
            TroubleshootingSolution.CheckPhoneUpdates => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_CheckForMobileDeviceUpdates_ArrowListElement,
            TroubleshootingSolution.RestartHearingAids => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_RestartYourHearingAids_ArrowListElement,
            TroubleshootingSolution.RestartTheApp => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_RestartTheApp_ArrowListElement,
            TroubleshootingSolution.RestartMobileDevice => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_RestartYourMobileDevice_ArrowListElement,
            TroubleshootingSolution.TurnOffAllOtherBluetoothDevices => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_TurnOffAllOtherBluetoothDevices_ArrowListElement,
            TroubleshootingSolution.TurnOffBluetoothInAllNearbyDevices => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_TurnOffBluetoothInAllNearbyDevices_ArrowListElement,
            TroubleshootingSolution.TurnOffBluetoothInOtherNearbyPhones => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_TurnOffBluetoothInOtherNearbyPhones_ArrowListElement,
            TroubleshootingSolution.PlaySound => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_PlaySound_ArrowListElement,
            TroubleshootingSolution.DisablePhoneSystemSounds => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_DisablePhoneSystemSounds_ArrowListElement,
            TroubleshootingSolution.PutTvaCloserToHearingAids => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_PutTvaCloserToHearingAids_ArrowListElement,
            TroubleshootingSolution.CloseApp => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_CloseAppArrow_ListElement,
            TroubleshootingSolution.PairTvaAgain => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_PairTvaWithHearingAidsAgain_ArrowListElement,
            TroubleshootingSolution.PutSilentMode => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_PutSilentMode_ArrowListElement,
            TroubleshootingSolution.ReconnectHearingAids => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_ReconnectHearingAids_ArrowListElement,
            TroubleshootingSolution.RemovePairingWithOtherDevices => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_RemovePairingWithOtherDevices_ArrowListElement,
            TroubleshootingSolution.TroubleshootShowOtherBluetoothConnections => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_RemoveOtherBluetoothConnections_ArrowListElement,
            TroubleshootingSolution.Use1HearingAid => AutomationIdsString.Troubleshooting_TroubleshootingSolutionsGroupPage_Use1HearingAid_ArrowListElement,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };
        
        // The id is returned as a string so the binding can assign it to an AutomationId property;
        // ConvertBack always throws, so this converter only supports one-way bindings.
        return automationId;
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException($"One way converter");
}
