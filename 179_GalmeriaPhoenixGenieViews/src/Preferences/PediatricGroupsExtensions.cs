/*
 * Flag helpers for PediatricGroups: a bitwise overlap test and a lookup from a zero-based index to
 * a single group.
 */
using System;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    public static class PediatricGroupsExtensions
    {
        /// <summary>
        /// This is true when the two values share at least one set bit, so a partial overlap
        /// counts. A zero argument gives false.
        /// </summary>
        public static bool Contains(this PediatricGroups pediatricGroups, PediatricGroups other) =>
            (pediatricGroups & other) != 0;

        /// <summary>
        /// The receiver is not read. Index 0, 1 or 2 gives First, Second or Third, and any other
        /// index throws ArgumentException.
        /// </summary>
        public static PediatricGroups GetPediatricGroups(this PediatricGroups pediatricGroups, int index)
        {
            switch (index)
            {
                case 0:
                    return PediatricGroups.First;
                case 1:
                    return PediatricGroups.Second;
                case 2:
                    return PediatricGroups.Third;
            }

            throw new ArgumentException("Index is out of scope");
        }
    }
}
