using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Helper class for CROS trimmers.
    /// </summary>
    public static class CrosTrimmerHelper
    {
        /// <summary>
        /// This method checks if the Cros trimmer path contains the source mixing trimmer of active program.
        /// </summary>
        /// <param name="trimmerPath">Trimmer path.</param>
        /// <param name="side">Side.</param>
        /// <param name="activeProgramSlot">ActiveProgramSlot.</param>
        /// <returns>Whether the Cros trimmerPath contains source mixing trimmer of active program or not.</returns>
        public static bool ContainsCrosSourceMixingTrimmer(
            string[] trimmerPath,
            string side,
            string activeProgramSlot)
        {
            // All four parts must match exactly. A path with a wildcard side does not match here,
            // unlike TryGetSideTrimmer below.
            return trimmerPath.Any(p =>
                TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == "Cros" &&
                TrimmerPath.GetPart(p, TrimmerPathKey.ProgramSlot) == activeProgramSlot &&
                TrimmerPath.GetPart(p, TrimmerPathKey.Side) == side &&
                TrimmerPath.GetPart(p, TrimmerPathKey.Name) == "CrosSourceMixing");
        }

        /// <summary>
        /// This method checks if the Cros trimmer path contains the source stream balance trimmer of active program.
        /// </summary>
        /// <param name="trimmerPath">Trimmer path.</param>
        /// <param name="side">Side.</param>
        /// <param name="activeProgramSlot">ActiveProgramSlot.</param>
        /// <returns>Whether the Cros trimmerPath contains Stream Balance trimmer of active program or not.</returns>
        public static bool ContainsCrosStreamBalanceTrimmer(
            string[] trimmerPath,
            string side,
            string activeProgramSlot)
        {
            // Same matching rules as ContainsCrosSourceMixingTrimmer, for the stream balance
            // trimmer.
            return trimmerPath.Any(p =>
                TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == "Cros" &&
                TrimmerPath.GetPart(p, TrimmerPathKey.ProgramSlot) == activeProgramSlot &&
                TrimmerPath.GetPart(p, TrimmerPathKey.Side) == side &&
                TrimmerPath.GetPart(p, TrimmerPathKey.Name) == "CrosStreamBalance");
        }

        /// <summary>
        /// Tries to get a side trimmer for a specified <see cref="StrictSide"/> and trimmer name.
        /// </summary>
        /// <param name="trimmers">Source trimmers to look through.</param>
        /// <param name="side">The side for which to retrieve the trimmer.</param>
        /// <param name="activeProgramSlot">The programSlot that contains the trimmer.</param>
        /// <param name="trimmerName">Name of the trimmer.</param>
        /// <returns>A matching <see cref="Trimmer"/>, or null if there is no matching trimmer.</returns>
        public static Trimmer TryGetSideTrimmer(
            IEnumerable<Trimmer> trimmers,
            StrictSide side,
            ProgramSlot activeProgramSlot,
            string trimmerName)
        {
            foreach (var trimmer in trimmers)
            {
                // Every part is read from each trimmer's path while scanning, and the first match
                // wins.
                var unit = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Unit);
                var name = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Name);
                var sd = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Side);
                var slot = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.ProgramSlot);

                // The slot is compared with the slot name the locators write.
                if (unit == "Cros" && name == trimmerName && slot == activeProgramSlot.ToLocatorName())
                {
                    // A trimmer whose side is the wildcard applies to both sides and is accepted
                    // for any requested side.
                    if (sd == side.ToString() || TrimmerPath.IsStar(sd))
                    {
                        return trimmer;
                    }
                }
            }

            // The sequence was exhausted without a match. An empty sequence also ends up here.
            return null;
        }
    }
}
