/*
 * String keys for medium information properties. Every constant's value is spelled exactly like
 * its identifier, so a key found in data maps back to a constant by name. Changing a value changes
 * the stored key while every reference still compiles, so existing data keyed by the old string
 * would no longer match.
 */
namespace Syrora.MpHal.MediumService.Common;

public static class MediumInfoPropertyNames
{
    public const string DllVersion = "DllVersion";
    public const string FirmwareVersion = "FirmwareVersion";
    public const string SerialNo = "SerialNo";
    public const string Name = "Name";
    public const string USB = "USB";
    public const string HighSpeed = "HighSpeed";
    public const string HiproId = "HiproId";
    public const string HardwareVersion = "HardwareVersion";
    public const string CanBeUpgraded = "CanBeUpgraded";
    public const string AvailableFirmwareVersion = "AvailableFirmwareVersion";
    public const string SupportsWireless = "SupportsWireless";
    public const string SupportsWired = "SupportsWired";
    public const string ProgrammingMediumType = "ProgrammingMediumType";
    public const string ConnectionStatus = "ConnectionStatus";
    public const string ChannelAddress = "ChannelAddress";
    public const string ChannelIndex = "ChannelIndex";
    public const string RequiredConnectionType = "RequiredConnectionType";
}
