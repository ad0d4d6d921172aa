/*
 * Turns a bound troubleshooting solution value into the localized title shown for it. It reads the
 * generated Strings resource properties, so the text follows whatever culture those resources
 * resolve. The culture argument passed by the binding is not used. It holds no state and works in
 * one direction only: ConvertBack always throws NotSupportedException.
 */
using System.Globalization;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.Contracts.Troubleshooting;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Converters;

/// <summary>
/// Converts a <see cref="TroubleshootingSolution"/> enum value to a user-facing display string.
/// </summary>
public sealed class TroubleshootingSolutionToDisplayTextConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // As in the automation id converter, a null value is unboxed to a null
        // TroubleshootingSolution?, matches no arm and throws ArgumentOutOfRangeException. A
        // non-enum object fails earlier, at the cast. PairAgainYourHearingAids_iOS and
        // PairAgainYourHearingAids_Android both map to Troubleshooting_PairAgainHearingAids_Title,
        // so the two platform variants look identical to the user. This switch also covers
        // TurnBluetoothOffAndOn, UnpairHearingAids and ContactHcp, which the automation id
        // converter has no arms for. A solution with a title here can therefore still throw when
        // the same value is bound to that converter. A new enum member needs an arm in both
        // switches, or binding it throws.
        string resultText = ((TroubleshootingSolution?)value) switch
        {
            TroubleshootingSolution.RestartYourHearingAids => Strings.PairingFlow_Common_RestartYourHearingAids,
            TroubleshootingSolution.RestartTheApp => Strings.PairingFlow_Common_RestartTheApp,
            TroubleshootingSolution.TurnBluetoothOffAndOn => Strings.PairingFlow_Common_TurnBluetoothOffAndOnAgain,
            TroubleshootingSolution.UnpairHearingAids => Strings.PairingFlow_Common_UnpairHearingAidsFromMobileDevice,
            TroubleshootingSolution.ClearBluetoothCache => Strings.PairingFlow_Common_ClearBluetoothCache,
            TroubleshootingSolution.PairAgainYourHearingAids_iOS => Strings.Troubleshooting_PairAgainHearingAids_Title,
            TroubleshootingSolution.PairAgainYourHearingAids_Android => Strings.Troubleshooting_PairAgainHearingAids_Title,
            TroubleshootingSolution.CheckTheBatteries => Strings.PairingFlow_Common_CheckTheBatteries,
            TroubleshootingSolution.ContactSupport => Strings.Common_ContactSupport,
            TroubleshootingSolution.TryWithoutHearingAids => Strings.Troubleshooting_TryWithoutHearingAids_Title,
            TroubleshootingSolution.RestartYourMobileDevice => Strings.PairingFlow_Troubleshooting_RestartYourMobileDevice,
            TroubleshootingSolution.Follow3Rules => Strings.Troubleshooting_Follow3rules,
            TroubleshootingSolution.TurnOffAllOtherBluetoothDevices => Strings.PairingFlow_Troubleshooting_TurnOffAllOtherBluetoothDevices,
            TroubleshootingSolution.TurnOffWiFi => Strings.Troubleshooting_TurnOffWiFi_Title,
            TroubleshootingSolution.CheckForMobileDeviceUpdates => Strings.Troubleshooting_CheckPhoneUpdates_Title,
            TroubleshootingSolution.TurnOffBluetoothInAllNearbyDevices => Strings.PairingFlow_Common_TurnOffBluetoothInAllNearbyDevices,
            TroubleshootingSolution.ReconnectHearingAids => Strings.Troubleshooting_ReconnectHearingAids_Title,
            TroubleshootingSolution.RemovePairingWithOtherDevices => Strings.Troubleshooting_RemovePairingsWithOtherDevices_Title,
            TroubleshootingSolution.RemoveOtherBluetoothConnections => Strings.Troubleshooting_RemoveOtherBluetoothConnections_Title,
            TroubleshootingSolution.TurnOffBluetoothInOtherNearbyPhones => Strings.Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Title,
            TroubleshootingSolution.PlaySound => Strings.Troubleshooting_PlaySound_Title,
            TroubleshootingSolution.DisablePhoneSystemSounds => Strings.Troubleshooting_DisablePhoneSystemSounds,
            TroubleshootingSolution.PutTvaCloserToHearingAids => Strings.Troubleshooting_PutTvaCloserToHearingAids,
            TroubleshootingSolution.CloseApp => Strings.Troubleshooting_CloseApp,
            TroubleshootingSolution.PairTvaWithHearingAidsAgain => Strings.Troubleshooting_PairTvaAgain,
            TroubleshootingSolution.PutSilentMode => Strings.Troubleshooting_PutSilentMode,
            TroubleshootingSolution.ContactHcp => Strings.Troubleshooting_ContactHcp_Title,
            TroubleshootingSolution.Use1HearingAid => Strings.Troubleshooting_Use1HearingAid_Title,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

        // This line is reached only after a matched arm. What the user sees is whatever the
        // resource property returned for the current culture, passed through as object.
        return resultText;
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException($"One way converter");
}
