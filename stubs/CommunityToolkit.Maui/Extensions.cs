// Stand-in for CommunityToolkit.Maui (not served): colour and display extensions.
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Core.Extensions;

public static class ColorConversionExtensions
{
    /// <summary>
    /// No range check here; the toolkit throws outside 0 to 1.
    /// </summary>
    public static Color WithRed(this Color baseColor, double newR) => new Color((float)newR, baseColor.Green, baseColor.Blue, baseColor.Alpha);
    public static Color WithGreen(this Color baseColor, double newG) => new Color(baseColor.Red, (float)newG, baseColor.Blue, baseColor.Alpha);
    public static Color WithBlue(this Color baseColor, double newB) => new Color(baseColor.Red, baseColor.Green, (float)newB, baseColor.Alpha);
}
