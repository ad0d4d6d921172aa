/*
 * Translates the connection manager's bonded device type into the streaming device type used by
 * the remote control contracts, so the device listing can report bonded devices without exposing
 * the lower-level enum.
 */
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices;

public static class BondedDeviceTypeExtensions
{
    /// <summary>
    /// Each listed bonded type maps to exactly one streaming type, and any value not listed falls
    /// back to HashBasedBondingUnencrypted, so the switch never throws.
    /// </summary>
    public static StreamingDeviceType ToStreamingDeviceType(this BondedDeviceType bondedDeviceType)
    {
        // For example, BondedDeviceTypeAGFPAndMFiPreferMfi yields AGFPAndMFiPreferMFI; only the
        // casing of the suffix differs between the two enums.
        return bondedDeviceType switch
        {
            BondedDeviceType.BondedDeviceTypeHA => StreamingDeviceType.HashBasedBondingUnencrypted,
            BondedDeviceType.BondedDeviceTypeEncryptedHA => StreamingDeviceType.HashBasedBondingEncrypted,
            BondedDeviceType.BondedDeviceTypePsKey => StreamingDeviceType.PsKey,
            BondedDeviceType.BondedDeviceTypeA2DP => StreamingDeviceType.A2DP,
            BondedDeviceType.BondedDeviceTypeIAP => StreamingDeviceType.IAP,
            BondedDeviceType.BondedDeviceTypeASAiAP => StreamingDeviceType.ASAiAP,
            BondedDeviceType.BondedDeviceTypeAAPBLE => StreamingDeviceType.AAPBLE,
            BondedDeviceType.BondedDeviceTypeDFUBLE => StreamingDeviceType.DFUBLE,
            BondedDeviceType.BondedDeviceTypeMFi => StreamingDeviceType.MFi,
            BondedDeviceType.BondedDeviceTypeAGFP => StreamingDeviceType.AGFP,
            BondedDeviceType.BondedDeviceTypeAGFPAndAAPPreferEfp => StreamingDeviceType.AGFPAndAAPPreferEFP,
            BondedDeviceType.BondedDeviceTypeAGFPAndAAPPreferAap => StreamingDeviceType.AGFPAndAAPPreferAAP,
            BondedDeviceType.BondedDeviceTypeAGFPAndMFiPreferEfp => StreamingDeviceType.AGFPAndMFiPreferEFP,
            BondedDeviceType.BondedDeviceTypeAGFPAndMFiPreferMfi => StreamingDeviceType.AGFPAndMFiPreferMFI,
            _ => StreamingDeviceType.HashBasedBondingUnencrypted
        };
    }
}
