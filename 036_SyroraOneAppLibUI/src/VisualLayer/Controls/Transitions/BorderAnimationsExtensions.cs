/*
 * Builds 0-to-1 Animation objects that move a Border's background or stroke colour toward a target
 * colour, blending with MixWith on each tick. The morph transition combines them with its other
 * child animations.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using Syrora.OneApp.Lib.UI.VisualLayer.Extensions;

using Border = Microsoft.Maui.Controls.Border;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;

internal static class BorderAnimationsExtensions
{
    public static Animation CreateBackgroundColorAnimation(this Border border, Color targetColor)
    {
        // Captured once when the animation is built, so every tick blends from this colour and not
        // from the colour set on the previous tick.
        var startColor = border.BackgroundColor;

        return new Animation(
            v =>
            {
                var currentColor = startColor.MixWith(targetColor, v);

                border.BackgroundColor = currentColor;
            },
            0,
            1);
    }

    public static Animation CreateStrokeColorAnimation(this Border border, Color? targetStrokeColor)
    {
        // Requires the stroke to be a SolidColorBrush; any other brush, or no stroke, makes this
        // line throw a NullReferenceException.
        var startStokeColor = (border.Stroke as Microsoft.Maui.Controls.SolidColorBrush)!.Color;

        return new Animation(
            v =>
            {
                var currentColor = startStokeColor.MixWith(targetStrokeColor, v);

                border.Stroke = new Microsoft.Maui.Controls.SolidColorBrush(currentColor);
            },
            0,
            1);
    }
}
