// Own code: the constants and the program clean-up the selection engine's files use that no part holds,
// written from their callers.
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    /// <summary>
    /// Names of the instrument configuration (HIPC) properties.
    /// </summary>
    internal static class WellknownProperties
    {
        public const string Hipc = "HIPC";
        public const string Earpiece = "HIPC.Earpiece";
        public const string Hook = "HIPC.Hook";
        public const string Vent = "HIPC.Vent";
        public const string Tubing = "HIPC.Tubing";
        public const string AttachmentMethod = "HIPC.AttachmentMethod";
    }

    /// <summary>
    /// Values of the instrument configuration (HIPC) keys.
    /// </summary>
    internal static class HearingInstrumentKeys
    {
        internal static class StyleCategory
        {
            public const string Custom = "HIPC.StyleCategory.Custom";
        }
    }

    public partial class InstrumentSelectionEngineImplementation
    {
        /// <summary>
        /// Removes the user programs 2 to 4 of an instrument that cannot switch programs; true when one was removed.
        /// </summary>
        private static bool RemoveP2P3P4(InstrumentSelectionData instrument)
        {
            var programSetups = instrument?.Programs?.ProgramSetups;
            if (programSetups == null)
            {
                return false;
            }

            var removed = new[] { ProgramId.Program2, ProgramId.Program3, ProgramId.Program4 };
            var kept = programSetups.Where(program => !removed.Contains(program.ProgramId)).ToArray();
            instrument.Programs.ProgramSetups = kept;
            return kept.Length != programSetups.Length;
        }
    }
}
