using System;
using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic
{
    public static class TrimmerPathHelper
    {
        /// <summary>
        /// Segments are "Key=Value" joined by backslashes; GetPart reads them back by key.
        /// </summary>
        private static string ProgramSpecificTrimmerPathFormat = "SystemPart={0}\\Side={1}\\ProgramSlot={2}\\Unit={3}\\Name={4}";
        private static string GeneralTrimmerPathFormat = "SystemPart={0}\\Side={1}\\Unit={2}\\Name={3}";

        private static string ProgramSpecificBinauralTrimmerPathFormat = "SystemPart={0}\\ProgramSlot={1}\\Unit={2}\\Name={3}";
        private static string BinauralTrimmerPathFormat = "SystemPart={0}\\Unit={1}\\Name={2}";

        /// <summary>
        /// Stands in for any null argument or empty name, so paths keep a fixed number of segments.
        /// </summary>
        private const string Star = "*";

        /// <summary>
        /// Example: (null, Left, null, "U", "") gives
        /// SystemPart=*\Side=Left\ProgramSlot=*\Unit=U\Name=* when the enum names format that way.
        /// </summary>
        public static string Create(SystemPart? systemPart, StrictSide? side, ProgramSlot? programSlot, string unitName, string trimmerName)
        {
            // InvariantCulture keeps the path text independent of the current culture.
            return string.Format(CultureInfo.InvariantCulture, ProgramSpecificTrimmerPathFormat,
                systemPart?.ToString() ?? Star,
                side?.ToString() ?? Star,
                programSlot?.ToString() ?? Star,
                string.IsNullOrEmpty(unitName) ? Star : unitName,
                string.IsNullOrEmpty(trimmerName) ? Star : trimmerName);
        }

        public static string Create(SystemPart? systemPart, StrictSide? side, string unitName, string trimmerName)
        {
            return string.Format(CultureInfo.InvariantCulture, GeneralTrimmerPathFormat,
                systemPart?.ToString() ?? Star,
                side?.ToString() ?? Star,
                string.IsNullOrEmpty(unitName) ? Star : unitName,
                string.IsNullOrEmpty(trimmerName) ? Star : trimmerName);
        }

        /// <summary>
        /// Binaural paths leave out the Side segment entirely rather than writing "*".
        /// </summary>
        public static string CreateBinaural(SystemPart? systemPart, ProgramSlot? programSlot, string unitName, string trimmerName)
        {
            return string.Format(CultureInfo.InvariantCulture, ProgramSpecificBinauralTrimmerPathFormat,
                systemPart?.ToString() ?? Star,
                programSlot?.ToString() ?? Star,
                string.IsNullOrEmpty(unitName) ? Star : unitName,
                string.IsNullOrEmpty(trimmerName) ? Star : trimmerName);
        }

        public static string CreateBinaural(SystemPart? systemPart, string unitName, string trimmerName)
        {
            return string.Format(CultureInfo.InvariantCulture, BinauralTrimmerPathFormat,
                systemPart?.ToString() ?? Star,
                string.IsNullOrEmpty(unitName) ? Star : unitName,
                string.IsNullOrEmpty(trimmerName) ? Star : trimmerName);
        }

        /// <summary>
        /// Returns the value of the first segment whose key matches exactly, or null if none does.
        /// A segment without '=' throws IndexOutOfRangeException once its key matches, and a null
        /// path throws.
        /// </summary>
        public static string GetPart(string path, string pathKey)
        {
            return path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split(new char[] { '=' }))
                .Where(split => split[0] == pathKey)
                .Select(split => split[1])
                .FirstOrDefault();
        }
    }
}
