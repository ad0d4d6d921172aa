/*
 * Converts the HAL's HIConnectionManager connection types into business-layer types. The enum
 * mappers are switch expressions that match members by name and return null for any value they do
 * not list. BondedDeviceInfo uses the bonded-type mapper inside its record copy, and there that
 * null becomes an exception. Nothing is stored between calls.
 */
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal static class AdditionalErrorInformationExtensions
{
    internal static AdditionalErrorInformation? ToPhoenixType(
        this Syrora.MpHal.HIConnectionManager.AdditionalErrorInformation additionalErrorInformation)
    {
        return null;
    }
}

internal static class BleConnectionStateExtensions
{
    /// <summary>
    /// Two connection states are mapped, and any HAL value not listed gives null.
    /// </summary>
    internal static BleConnectionState? ToPhoenixType(
        this Syrora.MpHal.HIConnectionManager.BleConnectionState bleConnectionState) =>
        bleConnectionState switch
        {
            Syrora.MpHal.HIConnectionManager.BleConnectionState.BleDisconnected =>
                BleConnectionState.BleDisconnected,
            Syrora.MpHal.HIConnectionManager.BleConnectionState.BleConnected =>
                BleConnectionState.BleConnected,
            _ => null
        };
}

internal static class BondedDeviceInfoExtensions
{
    /// <summary>
    /// The null-forgiving operator only quiets the compiler: if BondedDeviceType is not one of the
    /// fourteen mapped members, .Value throws InvalidOperationException and no BondedDeviceInfo is
    /// built. DeviceHandle and MacAddress are assigned unchanged.
    /// </summary>
    internal static BondedDeviceInfo ToPhoenixType(
        this Syrora.MpHal.HIConnectionManager.BondedDeviceInfo bondedDeviceInfo)
    {
        return new BondedDeviceInfo
        {
            BondedDeviceType = bondedDeviceInfo.BondedDeviceType.ToPhoenixType()!.Value,
            DeviceHandle = bondedDeviceInfo.DeviceHandle,
            MacAddress = bondedDeviceInfo.MacAddress
        };
    }
}

internal static class BondedDeviceTypeExtensions
{
    /// <summary>
    /// Fourteen members map by name. Unknown and Unclassified stay distinct, and combined pairings
    /// such as LeftHiAndRightEarbud are not split into their single-device members.
    /// </summary>
    internal static BondedDeviceType? ToPhoenixType(
        this Syrora.MpHal.HIConnectionManager.BondedDeviceType bondedDeviceType) =>
        bondedDeviceType switch
        {
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.Unknown => BondedDeviceType.Unknown,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.Mobile => BondedDeviceType.Mobile,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.TwoLeftHIs => BondedDeviceType.TwoLeftHIs,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.TwoRightHIs => BondedDeviceType.TwoRightHIs,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.LeftHI => BondedDeviceType.LeftHI,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.RightHI => BondedDeviceType.RightHI,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.LeftEarbud => BondedDeviceType.LeftEarbud,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.RightEarbud => BondedDeviceType.RightEarbud,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.LeftHiAndRightEarbud => BondedDeviceType
                .LeftHiAndRightEarbud,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.LeftEarbudAndRightHi => BondedDeviceType
                .LeftEarbudAndRightHi,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.TwoHIs => BondedDeviceType.TwoHIs,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.TwoEarbuds => BondedDeviceType.TwoEarbuds,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.Unclassified => BondedDeviceType.Unclassified,
            Syrora.MpHal.HIConnectionManager.BondedDeviceType.ExternalDevice => BondedDeviceType.ExternalDevice,
            _ => null
        };
}

internal static class BondingStateExtensions
{
    /// <summary>
    /// Three bonding stages map by name, and anything else gives null, which callers must check
    /// before reading .Value.
    /// </summary>
    internal static BondingState? ToPhoenixType(
        this Syrora.MpHal.HIConnectionManager.BondingState bondingState) =>
        bondingState switch
        {
            Syrora.MpHal.HIConnectionManager.BondingState.NotStarted => BondingState.NotStarted,
            Syrora.MpHal.HIConnectionManager.BondingState.Initialized => BondingState.Initialized,
            Syrora.MpHal.HIConnectionManager.BondingState.Completed => BondingState.Completed,
            _ => null
        };
}
