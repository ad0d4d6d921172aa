/*
 * Maps level values to three fixed UI rows, ordered loudest first, and converts between indexes in
 * the levels array and UI row indexes. A level outside every band has no row of its own.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews
{
    internal static class GainGridHelper
    {
        private class Band
        {
            public double Minimum { get; set; }
            public double Maximum { get; set; }
            public string BandValue { get; set; }
            public override string ToString() => string.Format(CultureInfo.InvariantCulture, "[{0} - {1}]", Minimum, Maximum);
            public bool IsInsideRange(double value) => Minimum <= value && value <= Maximum;
        }

        /// <summary>
        /// Bands are inclusive at both ends, and their order in this list defines the UI row order.
        /// Values between the integer bounds, such as 69.5 or 54.5, fall in no band.
        /// </summary>
        private static readonly List<Band> orderedUiBands = new List<Band>
        {
            new Band{BandValue = "Loud",Minimum=70, Maximum=90},
            new Band{BandValue = "Moderate", Minimum=55, Maximum=69},
            new Band(){BandValue = "Soft", Minimum=45, Maximum=54},
        };

        public static string[] RowHeaders(double[] levels)
        {
            // Only bands containing at least one level are listed, so levels {50, 80} give
            // {"Loud", "Soft"}.
            return orderedUiBands.Where(band => levels.Any(band.IsInsideRange)).Select(band => band.BandValue).ToArray();
        }

        public static IEnumerable<int> GetOrderedLevelIndexes(double[] levels)
        {
            if (levels == null || !levels.Any())
            {
                return new List<int>();
            }

            if (levels.Length == 1)
            {
                return new List<int>{ 0 };
            }

            // For each occupied band, this takes the index of the first level inside it; levels
            // {50, 65, 80} give {2, 1, 0}. A single level returns {0} even when it lies outside
            // every band.
            return orderedUiBands.Where(band => levels.Any(band.IsInsideRange))
                                 .Select(band => levels.ToList().IndexOf(levels.First(band.IsInsideRange)))
                                 .ToList();  
        }


        public static int GetUiRowIndex(int levelIndex, double[] levels)
        {
            var levelValue = levels[levelIndex];
            // A level outside every band falls back to its own array index as the row.
            var columnNumber = orderedUiBands.FirstOrDefault(b => b.IsInsideRange(levelValue));
            return columnNumber != null 
                ? orderedUiBands.IndexOf(columnNumber)
                : levelIndex;
        }

        public static int GetGainLevelIndex(int uiRowIndex, double[] levels)
        {
            // An array with one element or none maps to index 0 without consulting the bands.
            // Otherwise First throws when no level lies in the chosen band.
            if (levels.Length <= 1)
            {
                return 0;
            }

            return levels.ToList().IndexOf(levels.First(orderedUiBands[uiRowIndex].IsInsideRange));
        }
    }
}
