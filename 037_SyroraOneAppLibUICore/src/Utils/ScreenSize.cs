/*
 * Gives the screen size in device-independent units, read from the main display on each access.
 */
using Microsoft.Maui.Devices;

namespace Syrora.OneApp.Lib.UI.Core.Utils;

public static class ScreenSize
{
    private static double Density => DeviceDisplay.Current.MainDisplayInfo.Density;
    private static double Width => DeviceDisplay.Current.MainDisplayInfo.Width;
    private static double Height => DeviceDisplay.Current.MainDisplayInfo.Height;

    /// <summary>
    /// Example: 1080 pixels at density 2.75 gives about 392.7.
    /// </summary>
    public static double WidthPt => Width / Density;
    public static double HeightPt => Height / Density;
}
