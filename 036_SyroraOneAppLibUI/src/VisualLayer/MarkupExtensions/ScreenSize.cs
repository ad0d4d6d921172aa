/*
 * Gives the main display's size in device-independent units, rereading the display info on each
 * access.
 */
using Microsoft.Maui.Devices;

namespace Syrora.OneApp.Lib.UI.VisualLayer.MarkupExtensions;

public static class ScreenSize
{
    private static double Density => DeviceDisplay.Current.MainDisplayInfo.Density;
    
    private static double Width => DeviceDisplay.Current.MainDisplayInfo.Width;

    private static double Height => DeviceDisplay.Current.MainDisplayInfo.Height;

    /// <summary>
    /// Pixels divided by density: for example, 1080 px at density 3 gives 360.
    /// </summary>
    public static double WidthPt => Width / Density;
    
    public static double HeightPt => Height / Density;
}
