namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

    public static class AcousticStringProvider
    {
        /// <summary>
        /// Returns optionKey unchanged when there is no instrument id, even if optionKey is null.
        /// </summary>
        public static string GetVersionedAcousticOptionKey(InstrumentKey instrument, string optionKey)
        {
            if (instrument?.InstrumentId == null)
            {
                return optionKey;
            }

            if (optionKey == null)
            {
                return null;
            }

            // New micropuk exist in two versions in ProgramEditor:
            // - all except IntePuk7 and older have key "HIPC.Earpiece.MicroShellLong" / "HIPC.Earpiece.MicroShellShort"
            // - IntePuk7 uses key with ".Gen7" suffix: "HIPC.Earpiece.MicroShellLong.Gen7" / "HIPC.Earpiece.MicroShellShort.Gen7"
            if (instrument.IsGenerationOrLater(7))
            {
                // Only the two micro-shell keys are remapped for generation 7 or later. Any other
                // key passes through unchanged.
                switch (optionKey)
                {
                    case "HIPC.Earpiece.MicroShellLong":
                        return "HIPC.Earpiece.MicroShellLong.Gen7";
                    case "HIPC.Earpiece.MicroShellShort":
                        return "HIPC.Earpiece.MicroShellShort.Gen7";
                }
            }

            return optionKey;
        }
    }
}
