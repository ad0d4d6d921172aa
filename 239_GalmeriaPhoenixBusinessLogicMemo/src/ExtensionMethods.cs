/*
 * Small helpers for memory sessions: product version text, merging of left and right session
 * arrays, and invariant rounding and number formatting for advice expressions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    public static class ExtensionMethods
    {
        public static string GetProductVersion(this VersionedModel versionedModel)
        {
            return FormatProductVersion(versionedModel.InternalInstrumentModel, versionedModel.ReleasePackageVersion);
        }

        public static string GetProductVersion(this MemorySession memorySession)
        {
            return FormatProductVersion(memorySession.InstrumentId.ProductModel(), memorySession.InstrumentId.ReleasePackageVersion());
        }

        private static string FormatProductVersion(string productModel, Version releasePackageVersion)
        {
            // ToString(2) keeps major and minor only, e.g. model X with version 2.3.1 gives "X,
            // 2.3"; a null version leaves nothing after the comma.
            return FormattableString.Invariant($"{productModel}, {releasePackageVersion?.ToString(2)}");
        }

        public static IEnumerable<MemorySession> ToEnumerable(this Sideable<MemorySession[]> sessions)
        {
            var listLeft = sessions.Left?.ToList();
            var listRight = sessions.Right?.ToList();
            // Left sessions come first; if one side is null the other side is returned as a list,
            // and null comes back when both are null.
            if (listLeft != null && listRight != null)
            {
                listLeft.AddRange(listRight);

                return listLeft;
            }

            return listLeft ?? listRight;
        }

        public static double Round(this double value, int precision)
        {
            // AwayFromZero rounds 2.5 at precision 0 to 3, where the default to-even rule would
            // give 2.
            return Math.Round(value, precision, MidpointRounding.AwayFromZero);
        }

        public static string ToFormattedString(this double value)
        {
            // Invariant F4 always uses four decimals and a dot, without group separators, e.g.
            // 1234.5 gives "1234.5000". The text is pasted into DataTable expressions.
            return string.Format(CultureInfo.InvariantCulture, "{0:F4}", value);
        }
    }
}
