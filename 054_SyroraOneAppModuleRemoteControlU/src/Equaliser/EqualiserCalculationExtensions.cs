/*
 * Converts between equaliser values and vertical pixel positions inside a section's bounds, and
 * hit-tests touches against knobs. The highest value in the range (To) sits at bounds.Top and the
 * lowest (From) at bounds.Bottom. The bounds are split into To - From equal steps.
 * ValueToSnappedPixel, GetBoxesVerticalPositionsForValue and PixelToValue all place values with
 * CalculateVerticalPointPosition, so snapped knobs, drawn boxes and touch lookups line up on the
 * same grid. All of them assume To is greater than From.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CommunityToolkit.Maui.Core;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser
{
    internal static class EqualiserCalculationExtensions
    {
        /// <summary>
        /// Rounds to the nearest whole value (Math.Round's default rounds halves to even) and
        /// counts its steps down from To. Example: range -6..6 gives 12 steps, and 3.4 rounds to 3,
        /// which is step 3, a quarter of the height below Top.
        /// </summary>
        public static float ValueToSnappedPixel(this Range<int> frequency, double value, RectF bounds)
        {
            var amountOfSteps = frequency.To - frequency.From;
            var valueRounded = Math.Round(value) - frequency.From;
            var step = (int)Math.Abs(valueRounded - amountOfSteps);
            return CalculateVerticalPointPosition(bounds.Top, bounds.Bottom, step, amountOfSteps);
        }

        /// <summary>
        /// Unsnapped variant: From goes in as the source start with Bottom as its target, and To
        /// with Top. The int cast drops the fractional pixel before the result is returned as a
        /// float.
        /// </summary>
        public static float ValueToPixel(this Range<int> frequency, double value, RectF bounds)
        {
            return (int)(((float)value).MapToRange(
                                            from: (float)frequency.From,
                                            to: (float)frequency.To,
                                            mapFrom: bounds.Bottom,
                                            mapTo: bounds.Top));
        }

        /// <summary>
        /// Yields one entry per whole value from From to To inclusive, so -6..6 gives 13 boxes,
        /// each on the snapped grid.
        /// </summary>
        public static IEnumerable<(int value, float verticalPosition)> GetBoxesVerticalPositionsForValue(
            Range<int> frequency, RectF bounds)
        {
            var amountOfSteps = frequency.To - frequency.From;
            var boxesPositions = new List<(int value, float verticalPosition)>();

            for (var v = frequency.From; v <= frequency.To; v++)
            {
                var valueRounded = v - frequency.From;
                var step = (int)Math.Abs(valueRounded - amountOfSteps);
                var positionY = CalculateVerticalPointPosition(bounds.Top, bounds.Bottom, step, amountOfSteps);
                boxesPositions.Add((v, positionY));
            }

            return boxesPositions;
        }

        /// <summary>
        /// Returns the value whose snapped position is nearest to pointY. Example: Top 0, Bottom
        /// 120 and range 0..12 give 10 px per step, so pointY 34 is nearest step 3 (30 px), which
        /// returns 9.
        /// </summary>
        public static int PixelToValue(this float pointY, Range<int> frequency, RectF bounds)
        {
            var lowestDistance = 0f;
            var result = -1;

            var positions = new Dictionary<int, float>();

            var amountOfSteps = frequency.To - frequency.From;
            var step = 0f;
            var value = frequency.To;
            while (value >= frequency.From)
            {
                positions.TryAdd(value, CalculateVerticalPointPosition(bounds.Top, bounds.Bottom, step, amountOfSteps));
                value--;
                step++;
            }

            for (var i = 0; i < positions.Count; i++)
            {
                var (snappedValue, verticalPosition) = positions.ElementAt(i);
                var distance = Math.Abs(pointY - verticalPosition);

                // The first entry is always taken. Later ones replace it only if strictly closer,
                // so a tie keeps the earlier-enumerated, higher value.
                if (i != 0 && !(distance < lowestDistance))
                {
                    continue;
                }

                lowestDistance = distance;
                result = snappedValue;
            }

            return result;
        }

        /// <summary>
        /// Compares squared distances so no square root is needed. The hit radius is enlarged:
        /// Radius 10 with TouchHandicap 4 accepts touches within 21 px.
        /// </summary>
        public static bool IsKnobTouched(this Knob knob, PointF touchPoint)
        {
            return
                Math.Pow(knob.Position.X - touchPoint.X, 2) +
                Math.Pow(knob.Position.Y - touchPoint.Y, 2) <= Math.Pow(
                    (knob.Radius + knob.TouchHandicap) * 1.5f,
                    2);
        }

        /// <summary>
        /// Linear interpolation from fromY by step fractions of the span; step 0 returns fromY and
        /// step stepsAmount returns toY.
        /// </summary>
        private static float CalculateVerticalPointPosition(
            float fromY,
            float toY,
            float step,
            int stepsAmount)
            => fromY + (step * ((toY - fromY) / stepsAmount));
    }
}
