using System;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Extensions;

/// <summary>
/// Colour helpers that work on MAUI's float channels in the range 0 to 1.
/// </summary>
public static class ColorExtensions
{
    /// <summary>
    /// Mixes two colors together by the specified ratio.
    /// </summary>
    /// <param name="primaryColor">The base color to mix with.</param>
    /// <param name="secondaryColor">The color to mix into the base color.</param>
    /// <param name="ratio">A value between 0.0 and 1.0, where 0.0 returns primaryColor and 1.0 returns secondaryColor.</param>
    /// <returns>A new color representing the mixed result.</returns>
    public static Color MixWith(this Color primaryColor, Color secondaryColor, double ratio)
    {
        // Out-of-range ratios are clamped rather than extrapolated, so 1.5 behaves like 1.0.
        ratio = Math.Clamp(ratio, 0.0, 1.0);

        var red = MixComponent(primaryColor.Red, secondaryColor.Red, ratio);
        var green = MixComponent(primaryColor.Green, secondaryColor.Green, ratio);
        var blue = MixComponent(primaryColor.Blue, secondaryColor.Blue, ratio);
        var alpha = MixComponent(primaryColor.Alpha, secondaryColor.Alpha, ratio);

        return new Color(red, green, blue, alpha);
    }

    /// <summary>
    /// Linear interpolation per channel. With primary 0.2, secondary 1.0 and ratio 0.25, the result
    /// is 0.2 × 0.75 + 1.0 × 0.25 = 0.4.
    /// </summary>
    private static float MixComponent(float primary, float secondary, double ratio)
    {
        return (float)(primary * (1.0 - ratio) + secondary * ratio);
    }
}
