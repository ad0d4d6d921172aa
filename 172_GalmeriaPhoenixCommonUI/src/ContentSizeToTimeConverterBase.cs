/*
 * Helpers for multi-binding converters that scale an animation's duration by how much of a width
 * is still to cover. ParseValidate turns the three binding values into an ordered pair of widths
 * plus the duration in seconds. That tuple matches GetTime's parameters, which turns them into a
 * TimeSpan.
 */
#region

using System;
using System.Windows;

#endregion

namespace Galmeria.Phoenix.CommonUI;

public abstract class ContentSizeToTimeConverterBase
{
    protected (double initialWidth, double targetWidth,
        double completeAnimationDuration) ParseValidate(
            object[] values)
    {
        if (values.Length != 3)
        {
            throw new ArgumentException(
                "Converter needs initial length, target length and base duration");
        }

        Duration duration;
        double a, b;

        if (values[2] is Duration duration2)
        {
            duration = duration2;
        }
        else
        {
            throw new ArgumentException(
                "Third parameter must be type of Duration.");
        }

        // If either width is missing or not a double, the pair falls back to 0 and 1, which
        // GetTime turns into the full duration.
        if ((values[0] is not double) || (values[1] is not double))
        {
            a = 0;
            b = 1;
        }
        else
        {
            a = (double)values[0];
            b = (double)values[1];
        }

        // The swap keeps a <= b, so targetWidth is always the larger width.
        if (a > b)
        {
            (b, a) = (a, b);
        }

        return (a, b, duration.TimeSpan.TotalSeconds);
    }

    protected TimeSpan GetTime(
        double initialWidth,
        double targetWidth,
        double completeAnimationDuration)
    {
        // A zero start width means the whole distance remains, so the full duration is used.
        if (initialWidth == 0)
        {
            return TimeSpan.FromSeconds(completeAnimationDuration);
        }

        if (targetWidth == 0)
        {
            return TimeSpan.FromSeconds(0);
        }

        // Example: widths 50 and 200 with a 0.4 s duration give 0.4 * (150 / 200) = 0.3 s.
        return TimeSpan.FromSeconds(Math.Abs(
            completeAnimationDuration *
            ((targetWidth - initialWidth) / targetWidth)));
    }
}
