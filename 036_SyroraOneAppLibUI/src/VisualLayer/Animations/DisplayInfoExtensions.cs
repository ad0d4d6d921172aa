/*
 * Converts a display's refresh rate into a frame interval in milliseconds: 60 Hz gives 17.
 */
using Microsoft.Maui.Devices;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Animations;

public static class DisplayInfoExtensions
{
    public static uint GetAnimationRate(this DisplayInfo displayInfo)
    {
        return Convert.ToUInt32(1000.0f / displayInfo.RefreshRate);
    }
}
