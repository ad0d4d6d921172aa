/*
 * Orders program slot names by their position in a given array of valid slots.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal class ProgramSlotComparer : Comparer<string>
    {
        private readonly string[] validProgramSlots;

        public ProgramSlotComparer(string[] validProgramSlots)
        {
            this.validProgramSlots = validProgramSlots;
        }

        public override int Compare(string x, string y)
        {
            int xIndex = System.Array.IndexOf(validProgramSlots, x);
            int yIndex = System.Array.IndexOf(validProgramSlots, y);
            // An unlisted slot gets index -1 and sorts first. With ["A","B"], "Z" (-1) precedes
            // "A" (0) and "B" (1).
            return xIndex.CompareTo(yIndex);
        }
    }
}
