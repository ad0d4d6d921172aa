/*
 * The two supported platforms, which PlatformExtension.ToPlatformName maps to display names.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts;

public enum Platform
{
    Android,
    Ios
}
