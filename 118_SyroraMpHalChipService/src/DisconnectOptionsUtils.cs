/*
 * Returns the given disconnect flags with every bit set in flagsToClear turned off.
 */
namespace Syrora.MpHal.ChipService;

internal static class DisconnectOptionsUtils
{
    public static DisconnectFlags ClearFlags(DisconnectFlags disconnectFlags, DisconnectFlags flagsToClear)
    {
        disconnectFlags = disconnectFlags & ~flagsToClear;
        return disconnectFlags;
    }
}
