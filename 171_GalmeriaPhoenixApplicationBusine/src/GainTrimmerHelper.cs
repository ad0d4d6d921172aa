using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Helper class for Gain trimmers.
    /// </summary>
    public class GainTrimmerHelper
    {
        /// <summary>
        /// Band labels keyed by collapsed column count, from low to high frequency. Only counts 2
        /// to 5 exist.
        /// </summary>
        private static readonly IReadOnlyDictionary<int, string[]>
            CollapsedColumnHeaders = new Dictionary<int, string[]>
        {
            { 2, new[] { "LF", "HF" } },
            { 3, new[] { "LF", "MF", "HF" } },
            { 4, new[] { "LF", "MF", "MF+", "HF" } },
            { 5, new[] { "LF", "MF-", "MF", "MF+", "HF" } }
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="GainTrimmerHelper"/> class.
        /// </summary>
        protected GainTrimmerHelper()
        {
        }

        /// <summary>
        /// Gets a list of column headers for the specified collapsed column count.
        /// </summary>
        /// <param name="columnsCount">number of columns to return headers for.</param>
        /// <returns>An array containing the column headers.</returns>
        public static string[] GetCollapsedColumnHeaders(int columnsCount)
        {
            // Any count outside 2 to 5 throws KeyNotFoundException.
            return CollapsedColumnHeaders[columnsCount];
        }

        /// <summary>
        /// This method checks if a <see cref="MatrixTrimmer"/> contains the sideName trimmer.
        /// </summary>
        /// <param name="matrixTrimmer">Matrix trimmer.</param>
        /// <param name="side">Side.</param>
        /// <param name="trimmerNames">TrimmerName list to search for.</param>
        /// <returns>Whether the paths contains sideName trimmer or not.</returns>
        public static bool IsMatchingTrimmerPath(
            MatrixTrimmer matrixTrimmer,
            StrictSide side,
            params string[] trimmerNames)
        {
            // A null matrix trimmer throws here, because its path is read without a check.
            return IsMatchingTrimmerPath(matrixTrimmer.Path, side, trimmerNames);
        }

        /// <summary>
        /// This method checks if a trimmerPath contains the sideName trimmer.
        /// </summary>
        /// <param name="trimmerPath">Path for trimmer.</param>
        /// <param name="side">Side.</param>
        /// <param name="trimmerNames">TrimmerName list to search for.</param>
        /// <returns>Whether the paths contains sideName trimmer or not.</returns>
        public static bool IsMatchingTrimmerPath(
            string trimmerPath,
            StrictSide side,
            params string[] trimmerNames)
        {
            // The program slot is ignored, so trimmers from every slot can match.
            var name = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.Name);

            // The side must match the enum name exactly, so a wildcard side never matches.
            return TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.Side) == side.ToString() &&
                   TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.Unit) == "Gain" &&
                   trimmerNames.Contains(name);
        }
        
        /// <summary>
        /// This method checks if the gain trimmer sideName trimmer.
        /// </summary>
        /// <param name="trimmerPath">Final path of the trimmer that needs to be updated.</param>
        /// <param name="side">Side.</param>
        /// <param name="programSlot">programSlot where the trimmer lives.</param>
        /// <param name="trimmerNames">TrimmerName list to search for.</param>
        /// <returns>Whether the paths contains sideName trimmer or not.</returns>
        public static bool IsMatchingTrimmerPath(
            string trimmerPath,
            StrictSide side,
            ProgramSlot programSlot,
            params string[] trimmerNames)
        {
            // Same check as above, plus the program slot, and delegated to the shared matcher with
            // the unit fixed to "Gain".
            return TrimmerPath.IsMatchingTrimmerPath(
                trimmerPath,
                side,
                programSlot,
                "Gain",
                trimmerNames);
        }

        /// <summary>
        /// Tries to get a side trimmer for a specified <see cref="StrictSide"/> and trimmer name.
        /// </summary>
        /// <param name="trimmers">Source trimmers to look through.</param>
        /// <param name="side">The side for which to retrieve the trimmer.</param>
        /// <param name="programSlot">The programSlot that contains the trimmer.</param>
        /// <param name="trimmerName">Name of the trimmer.</param>
        /// <returns>A matching <see cref="MatrixTrimmer"/>, or null if there is no matching trimmer.</returns>
        public static MatrixTrimmer TryGetSideTrimmer(
            IEnumerable<MatrixTrimmer> trimmers,
            StrictSide side,
            ProgramSlot programSlot,
            string trimmerName)
        {
            // Returns the first match, or null for an empty or non-matching sequence.
            return trimmers.FirstOrDefault(trimmer => IsMatchingTrimmerPath(
                trimmer.Path,
                side,
                programSlot,
                trimmerName));
        }

        /// <summary>
        /// Tries to get a side trimmer for a specified <see cref="StrictSide"/> and trimmer name.
        /// </summary>
        /// <param name="trimmers">Source trimmers to look through.</param>
        /// <param name="side">The side for which to retrieve the trimmer.</param>
        /// <param name="programSlot">The programSlot that contains the trimmer.</param>
        /// <param name="trimmerName">Name of the trimmer.</param>
        /// <returns>A matching <see cref="MatrixTrimmerValue"/>, or null if there is no matching trimmer.</returns>
        public static MatrixTrimmerValue TryGetSideTrimmer(
            IEnumerable<MatrixTrimmerValue> trimmers,
            StrictSide side,
            ProgramSlot programSlot,
            string trimmerName)
        {
            // Same lookup as above, for matrix trimmer values.
            return trimmers.FirstOrDefault(trimmer => IsMatchingTrimmerPath(
                trimmer.Path,
                side,
                programSlot,
                trimmerName));
        }

        /// <summary>
        /// Converts given trimmer value to the format that should be displayed on UI.
        /// </summary>
        /// <param name="trimmerValue">Value to display.</param>
        /// <param name="trimmerName">Type of gain trimmer.</param>
        /// <param name="locale">The locale defining how the value should be displayed.</param>
        /// <returns>String representation that should be displayed on UI.</returns>
        public static string ToDisplayValue(double trimmerValue, string trimmerName, string locale = null)
        {
            // An unknown locale name falls back to the invariant culture instead of throwing. A
            // null locale uses the current culture.
            IFormatProvider formatProvider;
            try
            {
                formatProvider = locale != null ? new CultureInfo(locale) : CultureInfo.CurrentCulture;
            }
            catch (CultureNotFoundException)
            {
                formatProvider = CultureInfo.InvariantCulture;
            }

            // Compression trimmers show one decimal place; all other gain values are rounded to
            // whole numbers.
            if (trimmerName == "Compression" ||
                trimmerName == "CollapsedCompression" ||
                trimmerName == "Collapsed16Compression" ||
                trimmerName == "Collapsed6Compression" ||
                trimmerName == "Collapsed3Compression")
            {
                // The third section makes zero print as "0.0", and values that round to zero also
                // lose their minus sign. For example, -0.04 shows as "0.0" and 2.35 as "2.4" in
                // en-US.
                return string.Format(formatProvider, "{0:0.0;-0.0;0.0}", trimmerValue);
            }

            // The third section prints zero as "0", so -0.4 shows as "0", not "-0", while -0.6
            // shows as "-1".
            return string.Format(formatProvider, "{0:0;-0;0}", trimmerValue);
        }

        /// <summary>
        /// Retrieves the compression ratios from gain trimmers.
        /// </summary>
        /// <param name="fittingSessionId">The ID of the current fitting session.</param>
        /// <param name="trimmerManager">The trimmer manager used to retrieve trimmers.</param>
        /// <param name="side">The <see cref="StrictSide"/> to retrieve trimmers for.</param>
        /// <returns>The <see cref="MatrixTrimmer"/> containing the compression ratios.</returns>
        public static MatrixTrimmer GetCompressionRatios(string fittingSessionId, ITrimmerManager trimmerManager, StrictSide side)
        {
            // Query for compression matrix trimmer.
            var pIlPath = TrimmerPath.Create(
                SystemPart.FITTING_RELATED,
                side,
                ProgramSlot.ONE,
                "Gain",
                "Compression");
            // The query is fixed to program slot one, so only that program's compression ratios
            // are returned.
            var pCompressionPaths = trimmerManager.QueryTrimmerPaths(fittingSessionId, pIlPath);
            var compressionTrimmers =
                trimmerManager.GetMatrixTrimmers(fittingSessionId, pCompressionPaths);

            // The null-conditional operator returns null when no matrix trimmers come back. The
            // side filter is applied again because the query may return more than one path.
            var compressionTrimmer = compressionTrimmers?.FirstOrDefault(
                c => GainTrimmerHelper.IsMatchingTrimmerPath(c, side, "Compression"));

            return compressionTrimmer;
        }

        /// <summary>
        /// Calculates the relative MPO and dependent on that returns new level of curve.
        /// </summary>
        /// <param name="currentValue">Current level of measured power.</param>
        /// <param name="prescribedValue">Expected level of back end prescribed measured power.</param>
        /// <returns>The value showing the difference between the prescribed and current measured powers.</returns>
        public static double GetRelativeMpo(double currentValue, double prescribedValue)
        {
            // A positive result means the current level is above the prescribed level. For
            // example, current 110 and prescribed 105 give 5.
            return currentValue - prescribedValue;
        }
    }
}
