/*
 * Builds and reads backslash-separated trimmer paths made of Key=Value parts. The four Create
 * methods fill one of four format strings, with or without Side and ProgramSlot. Each enum is
 * mapped through NameRead, and "*" is written for a null enum or an empty name. GetPart pulls one
 * value back out by key.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic
{
    public static class TrimmerPathHelper
    {
        /// <summary>
        /// The binaural formats below drop the Side part, and the program-specific formats add
        /// ProgramSlot ahead of Unit.
        /// </summary>
        private static string ProgramSpecificTrimmerPathFormat = "SystemPart={0}\\Side={1}\\ProgramSlot={2}\\Unit={3}\\Name={4}";
        private static string GeneralTrimmerPathFormat = "SystemPart={0}\\Side={1}\\Unit={2}\\Name={3}";

        private static string ProgramSpecificBinauralTrimmerPathFormat = "SystemPart={0}\\ProgramSlot={1}\\Unit={2}\\Name={3}";
        private static string BinauralTrimmerPathFormat = "SystemPart={0}\\Unit={1}\\Name={2}";

        /// <summary>
        /// Written in place of any part that is null or empty.
        /// </summary>
        private const string Star = "*";

        /// <summary>
        /// The enums carry other names for the same values and ToString may write any of them; paths are
        /// written with the names the locators read back.
        /// </summary>
        private static readonly string[] ProgramSlotNames = { "Program1", "Program2", "Program3", "Program4", "TVBox1", "RemoteMic1", "DAIAndMic", "DAI", "ActiveProgram", "Unspecified" };

        /// <summary>
        /// A null value gives Star. Otherwise the first listed name that Enum.Parse maps to the
        /// same value is written, with ToString as the fallback when none matches. A listed name
        /// not defined in T makes Enum.Parse throw once it is reached.
        /// </summary>
        private static string NameRead<T>(T? value, params string[] namesRead) where T : struct, Enum
        {
            return value == null ? Star : namesRead.FirstOrDefault(name => Enum.Parse<T>(name).Equals(value.Value)) ?? value.ToString();
        }

        /// <summary>
        /// The name the locators read for the slot, for callers that write a slot into a locator text themselves.
        /// </summary>
        public static string ToLocatorName(this ProgramSlot programSlot)
        {
            return NameRead<ProgramSlot>(programSlot, ProgramSlotNames);
        }

        public static string Create(SystemPart? systemPart, StrictSide? side, ProgramSlot? programSlot, string unitName, string trimmerName)
        {
            // Example: (HearingInstrument, Left, null, "", "Gain") gives
            // SystemPart=HearingInstrument\Side=Left\ProgramSlot=*\Unit=*\Name=Gain.
            // InvariantCulture keeps the output the same under any current culture.
            return string.Format(CultureInfo.InvariantCulture, ProgramSpecificTrimmerPathFormat,
                NameRead(systemPart, "HearingInstrument", "WholeSystem", "RemoteControl"),
                NameRead(side, "Left", "Right"),
                NameRead(programSlot, ProgramSlotNames),
                string.IsNullOrEmpty(unitName) ? Star : unitName,
                string.IsNullOrEmpty(trimmerName) ? Star : trimmerName);
        }

        public static string Create(SystemPart? systemPart, StrictSide? side, string unitName, string trimmerName)
        {
            return string.Format(CultureInfo.InvariantCulture, GeneralTrimmerPathFormat,
                NameRead(systemPart, "HearingInstrument", "WholeSystem", "RemoteControl"),
                NameRead(side, "Left", "Right"),
                string.IsNullOrEmpty(unitName) ? Star : unitName,
                string.IsNullOrEmpty(trimmerName) ? Star : trimmerName);
        }

        public static string CreateBinaural(SystemPart? systemPart, ProgramSlot? programSlot, string unitName, string trimmerName)
        {
            return string.Format(CultureInfo.InvariantCulture, ProgramSpecificBinauralTrimmerPathFormat,
                NameRead(systemPart, "HearingInstrument", "WholeSystem", "RemoteControl"),
                NameRead(programSlot, ProgramSlotNames),
                string.IsNullOrEmpty(unitName) ? Star : unitName,
                string.IsNullOrEmpty(trimmerName) ? Star : trimmerName);
        }

        public static string CreateBinaural(SystemPart? systemPart, string unitName, string trimmerName)
        {
            return string.Format(CultureInfo.InvariantCulture, BinauralTrimmerPathFormat,
                NameRead(systemPart, "HearingInstrument", "WholeSystem", "RemoteControl"),
                string.IsNullOrEmpty(unitName) ? Star : unitName,
                string.IsNullOrEmpty(trimmerName) ? Star : trimmerName);
        }

        public static string GetPart(string path, string pathKey)
        {
            // Splits the path on backslashes, dropping empty parts, then splits each part on '='.
            // It returns the second piece of the first part whose key matches case-sensitively, or
            // null when none does. Example: key Side on a binaural path gives null, and a wildcard
            // part gives "*".
            return path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split(new char[] { '=' }))
                .Where(split => split[0] == pathKey)
                .Select(split => split[1])
                .FirstOrDefault();
        }
    }
}
