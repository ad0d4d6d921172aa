/*
 * Converts a Platform to its display name, where Ios becomes "iOS". Any value outside the enum,
 * such as a cast integer, throws ArgumentOutOfRangeException.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts;

public static class PlatformExtension
{
    public static string ToPlatformName(this Platform platform)
    {
        return platform switch
        {
            Platform.Android => "Android",
            Platform.Ios => "iOS",
            _ => throw new ArgumentOutOfRangeException(nameof(platform), "Unknown platform.")
        };
    }
}
