namespace Galmeria.Phoenix.BusinessLogic
{
    public static class ProgramSlots
    {
        /// <summary>
        /// All programs that can be prescribed.
        /// </summary>
        public static ProgramSlot[] AllUserPrograms =>
            new[] { ProgramSlot.Program1, ProgramSlot.Program2, ProgramSlot.Program3, ProgramSlot.Program4 };
    }
}
