/*
 * Helpers for the program list: convert between slot values, 1-based program numbers, zero-based
 * indexes and configuration strings, and edit ProgramSetup arrays. The array helpers split the
 * input by ProgramId.IsStandardProgram() into a user block and a general block, work on the user
 * block by position, and return a new array with the user block first and the general block after
 * it, each in its original order. Position-based edits do not change ids, so AdjustUserProgramIds
 * and RemoveUserProgramProgramProdRegs renumber setups and production-register units after a
 * removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    /// <summary>
    /// Static, so each helper works only on its arguments and keeps no state between calls.
    /// </summary>
    internal static class ProgramManagementToolBox
    {
        #region // ManageSlots

        /// <summary>
        /// AreSlotsValid
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public static bool AreSlotsValid(ProgramSlot source, ProgramSlot destination)
        {
            // Only General and Zero are rejected; every other slot value passes, even ones
            // SlotToProgramNumber does not map.
            return
                source != ProgramSlot.General &&
                source != ProgramSlot.Zero &&

                destination != ProgramSlot.General &&
                destination != ProgramSlot.Zero;
        }

        /// <summary>
        /// IsSlotInRange
        /// </summary>
        /// <param name="slotId"></param>
        /// <param name="programCount"></param>
        /// <returns></returns>
        public static bool IsSlotInRange(ProgramSlot slotId, int programCount)
        {
            // get program number
            var programnumber = SlotToProgramNumber(slotId);

            // if below one return false
            if (programnumber < 1)
            {
                // SlotToProgramNumber gives -1 for General, Zero and any unmapped slot, so all of
                // these are out of range whatever the count.
                return false;
            }

            // A slot fits when its number does not exceed the count; for example, P3 with
            // programCount 2 gives 2 >= 3, which is false.
            return programCount >= programnumber;
        }

        /// <summary>
        /// Gets the index of a program based on a slot
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        public static int SlotToIndex(this ProgramSlot slot)
        {
            // P1 maps to 0 and P4 to 3, while General, Zero and unmapped slots give -2, which the
            // position-based helpers below receive unchanged.
            return SlotToProgramNumber(slot) - 1;
        }

        /// <summary>
        /// SlotToProgramNumber
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        public static int SlotToProgramNumber(this ProgramSlot slot)
        {
            switch (slot)
            {
                case ProgramSlot.P1: return 1;
                case ProgramSlot.P2: return 2;
                case ProgramSlot.P3: return 3;
                case ProgramSlot.P4: return 4;
                case ProgramSlot.General: return -1;
                case ProgramSlot.Zero: return -1;
                default: return -1;
            }
        }

        /// <summary>
        /// ProgramNumberToSlot
        /// </summary>
        /// <param name="programnumber"></param>
        /// <returns></returns>
        public static ProgramSlot ProgramNumberToSlot(int programnumber)
        {
            // Not a full inverse of SlotToProgramNumber: 0, negatives and any number above 4 all
            // give Zero, never General.
            switch (programnumber)
            {
                case 0: return ProgramSlot.Zero;
                case 1: return ProgramSlot.P1;
                case 2: return ProgramSlot.P2;
                case 3: return ProgramSlot.P3;
                case 4: return ProgramSlot.P4;
                default: return ProgramSlot.Zero;
            }
        }

        /// <summary>
        /// ConfigurationStringToProgramSlot
        /// </summary>
        /// <param name="configString"></param>
        /// <returns></returns>
        public static ProgramSlot ConfigurationStringToProgramSlot(this string configString)
        {
            // The match is exact and case-sensitive, and a null string reaches the default branch,
            // so any text not listed becomes the empty slot Zero.
            switch (configString)
            {
                case "PTM.ProgramSlot.Slot1": return ProgramSlot.P1;
                case "PTM.ProgramSlot.Slot2": return ProgramSlot.P2;
                case "PTM.ProgramSlot.Slot3": return ProgramSlot.P3;
                case "PTM.ProgramSlot.Slot4": return ProgramSlot.P4;

                // If not same handle it as empty slot...
                default: return ProgramSlot.Zero;
            }
        }

        /// <summary>
        /// ProgramSlotToConfigurationString
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        public static string ProgramSlotToConfigurationString(ProgramSlot slot)
        {
            // Only P1 to P4 have a configuration string, so a round trip through
            // ConfigurationStringToProgramSlot works for those four slots only.
            switch (slot)
            {
                case ProgramSlot.P1: return "PTM.ProgramSlot.Slot1";
                case ProgramSlot.P2: return "PTM.ProgramSlot.Slot2";
                case ProgramSlot.P3: return "PTM.ProgramSlot.Slot3";
                case ProgramSlot.P4: return "PTM.ProgramSlot.Slot4";
                case ProgramSlot.General: throw new ArgumentOutOfRangeException("slot");
                case ProgramSlot.Zero: throw new ArgumentOutOfRangeException("slot");
                default: throw new ArgumentOutOfRangeException("slot");
            }
        }
        #endregion

        #region // ManageProgramSetups

        /// <summary>
        /// Adds a new user program, purges the non user programs
        /// </summary>
        /// <param name="programSetups"></param>
        /// <param name="setup"></param>
        /// <returns></returns>
        public static ProgramSetup[] AddUserProgram(this ProgramSetup[] programSetups, ProgramSetup setup)
        {
            // create the new lists
            var userPrograms = programSetups.Where(item => item.ProgramId.IsStandardProgram()).ToList();
            // The two Where filters keep array order, so after the split the user block and the
            // general block each keep their original order.
            var generalPrograms = programSetups.Where(item => !item.ProgramId.IsStandardProgram()).ToList();

            // add the new program
            userPrograms.Add(setup);

            // The new setup is appended at the end of the user block whatever its ProgramId, and
            // the original array is left unchanged.
            var allPrograms = new List<ProgramSetup>();
            allPrograms.AddRange(userPrograms);
            allPrograms.AddRange(generalPrograms);

            return allPrograms.ToArray();
        }

        /// <summary>
        /// Removes the user program at the given index
        /// </summary>
        /// <param name="programSetups"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static ProgramSetup[] RemoveUserProgram(this ProgramSetup[] programSetups, int index)
        {
            // create the new lists
            var userPrograms = programSetups.Where(item => item.ProgramId.IsStandardProgram()).ToList();
            // The index counts only user programs, not array positions; with [G1, U1, U2], index 1
            // refers to U2.
            var generalPrograms = programSetups.Where(item => !item.ProgramId.IsStandardProgram()).ToList();

            // remove the selected index
            if (userPrograms.Count > index)
            {
                // A negative index passes the count test, and RemoveAt then raises
                // ArgumentOutOfRangeException instead of the ArgumentException below.
                userPrograms.RemoveAt(index);

                var allPrograms = new List<ProgramSetup>();
                allPrograms.AddRange(userPrograms);
                allPrograms.AddRange(generalPrograms);
                return allPrograms.ToArray();
            }

            // exception condition, should throw...
            throw new ArgumentException("Index out of range.");
        }

        /// <summary>
        /// Removes by position, so P2 removes the second user program in array order, which has id
        /// P2 only when ids have been kept sequential.
        /// </summary>
        public static ProgramSetup[] RemoveUserProgram(this ProgramSetup[] programSetups, ProgramSlot slot)
        {
            // General and Zero give -2 here, so List.RemoveAt raises ArgumentOutOfRangeException
            // for them.
            var index = SlotToProgramNumber(slot) - 1;

            return RemoveUserProgram(programSetups, index);
        }

        /// <summary>
        /// Replaces the user program at the given index
        /// </summary>
        /// <param name="programSetups"></param>
        /// <param name="index"></param>
        /// <param name="newSetup"></param>
        /// <returns></returns>
        public static ProgramSetup[] SetUserProgram(this ProgramSetup[] programSetups, int index, ProgramSetup newSetup)
        {
            // create the new lists
            var userPrograms = programSetups.Where(item => item.ProgramId.IsStandardProgram()).ToList();
            // The replacement keeps its position in the user block even if newSetup's ProgramId is
            // not a standard one.
            var generalPrograms = programSetups.Where(item => !item.ProgramId.IsStandardProgram()).ToList();

            // for set we operate at the index level
            if (userPrograms.Count > index)
            {
                // set the new one...
                userPrograms[index] = newSetup;

                var allPrograms = new List<ProgramSetup>();
                allPrograms.AddRange(userPrograms);
                allPrograms.AddRange(generalPrograms);
                return allPrograms.ToArray();
            }

            // exception condition, should throw...
            throw new ArgumentException("Index out of range.");
        }

        /// <summary>
        /// Slot P1 replaces the first user program in array order, not the setup whose ProgramId is
        /// P1.
        /// </summary>
        public static ProgramSetup[] SetUserProgram(this ProgramSetup[] programSetups, ProgramSlot slot, ProgramSetup newSetup)
        {
            var index = SlotToProgramNumber(slot) - 1;
            return SetUserProgram(programSetups, index, newSetup);
        }

        /// <summary>
        /// Unlike the editing helpers, this returns the stored ProgramSetup object, so changes to
        /// it show in the caller's array.
        /// </summary>
        public static ProgramSetup GetUserProgram(this ProgramSetup[] programSetups, int index)
        {
            // create the new lists
            var userPrograms = programSetups.Where(item => item.ProgramId.IsStandardProgram()).ToList();

            // for get we operate at the index level
            if (userPrograms.Count > index)
            {
                // A negative index passes the count test and the list indexer raises
                // ArgumentOutOfRangeException.
                return userPrograms[index];
            }

            // exception condition, should throw...
            throw new ArgumentException("Index out of range.");
        }

        /// <summary>
        /// GetUserProgram
        /// </summary>
        /// <param name="programSetups"></param>
        /// <param name="slot"></param>
        /// <returns></returns>
        public static ProgramSetup GetUserProgram(this ProgramSetup[] programSetups, ProgramSlot slot)
        {
            // As with removal, the slot picks a position among the user programs, and General or
            // Zero become index -2.
            var index = SlotToProgramNumber(slot) - 1;
            return GetUserProgram(programSetups, index);
        }

        /// <summary>
        /// Uses the same IsStandardProgram test as the block split, so the result is the highest
        /// index the position-based helpers accept, plus one.
        /// </summary>
        public static int CountUserPrograms(this ProgramSetup[] programSetups)
        {
            return programSetups.Count(i => i.ProgramId.IsStandardProgram());
        }

        #endregion

        #region // ManageProgramConfig

        /// <summary>
        /// Chek if this programTemplate is one of the GENERAL programs
        /// </summary>
        /// <param name="programTemplate"></param>
        /// <returns></returns>
        public static bool IsProgramTemplateGeneral(this string programTemplate)
        {
            // Looks the template up in the GeneralPrograms collection of ProgramManagerConstants.
            return ProgramManagerConstants.GeneralPrograms.Contains(programTemplate);
        }

        public static ProgramId GetPreviousStandardProgram(ProgramId programId)
        {
            switch (programId)
            {
                case ProgramId.P2: return ProgramId.P1;
                case ProgramId.P3: return ProgramId.P2;
                case ProgramId.P4: return ProgramId.P3;

                // P1 has no predecessor, so it throws here like every id outside P2 to P4.
                default: throw new ArgumentOutOfRangeException("programId");
            }
        }

        public static ProgramSlot[] GetNonGeneralPrograms(ProgramSetup[] programSetups)
        {
            // A setup is kept only if its id is standard and its template is not a general one;
            // the result keeps array order.
            return programSetups
                .Where(item => !IsProgramTemplateGeneral(item.ProgramTemplate) && item.ProgramId.IsStandardProgram())
                .Select(item => item.ProgramId.ToProgramSlot())
                .ToArray();
        }

        /// <summary>
        /// Renumbers the standard setups in list order, so ids [P1, P3, P4] become [P1, P2, P3] and
        /// gaps left by a removal close.
        /// </summary>
        public static List<ProgramSetup> AdjustUserProgramIds(List<ProgramSetup> programSetup)
        {
            var userPrograms = programSetup.Where(item => item.ProgramId.IsStandardProgram()).ToList();

            // The fifth and later user setups go through ProgramNumberToSlot as ProgramSlot.Zero
            // before ToProgramId converts them.
            for (int i = 0; i < userPrograms.Count; i++)
                userPrograms[i].ProgramId = ProgramNumberToSlot(i + 1).ToProgramId();

            // Setups are changed in place through shared references, and the same list is returned
            // rather than a copy.
            return programSetup;
        }
        #endregion

        #region // ManageHIProdRegs

        /// <summary>
        /// RemoveUserProgramProgramProdRegs
        /// </summary>
        /// <param name="hiProdRegs"></param>
        /// <param name="programId"></param>
        public static void RemoveUserProgramProgramProdRegs(HIProdRegs hiProdRegs, ProgramId programId)
        {
            // purge the deleted programId
            hiProdRegs.ProgramUnits = hiProdRegs.ProgramUnits.Where(pu => pu.ProgramId != programId).ToArray();

            // pull down the index...
            var index = (int)programId;

            // Only these four ids are shifted; units with any other id keep their ProgramId.
            var userProgramIds = new ProgramId[] { ProgramId.P1, ProgramId.P2, ProgramId.P3, ProgramId.P4 };

            // The ProgramUnits array is replaced by a filtered copy and the remaining units are
            // changed in place, so hiProdRegs is updated without a return value.
            foreach (var pu in hiProdRegs.ProgramUnits.Where(pu => userProgramIds.Contains(pu.ProgramId)))
            {
                var programindex = (int)pu.ProgramId;

                // Each unit numbered above the removed id moves down one step; when P1 to P4 have
                // consecutive values, removing P2 turns P3 into P2 and P4 into P3, matching
                // AdjustUserProgramIds.
                if (programindex > index)
                    pu.ProgramId = (ProgramId)(programindex - 1);
            }
        }

        #endregion
    }
}
