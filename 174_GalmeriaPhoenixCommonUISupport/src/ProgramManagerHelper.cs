using System;
using System.Collections.Generic;
using System.Linq;
// The namespace holds HipcConfiguration extensions that 202 holds as well (the calls are 202's); only this type is used from it
using InstrumentFeatures = Galmeria.Phoenix.Application.BusinessTierFacade.InstrumentFeatures;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Helper encapsulating on {@link IProgramManager} to make common tasks easier, such as to letting to return the currently active program, by its ID.
    /// </summary>
    public static class ProgramManagerHelper
    {
        /// <summary>
        /// Gets the number of programs, taking into account that there may be between 0 and 2 instrument configuration.
        /// </summary>
        /// <param name="config">The program-config.</param>
        /// <returns>The largest number of programs among the two instruments.</returns>
        public static int GetProgramCount(Sideable<InstrumentPrograms> config)
        {
            // Only one of both sides needs to be present; with both, the side with more programs
            // decides, so 3 left and 4 right gives 4.
            if (config.Left != null && config.Right != null)
            {
                var left = config.Left.Programs.Length;
                var right = config.Right.Programs.Length;

                return Math.Max(left, right);
            }
            else if (config.Left != null)
            {
                return config.Left.Programs.Length;
            }
            else if (config.Right != null)
            {
                return config.Right.Programs.Length;
            }
            else
            {
                // Neither side present is treated as a broken configuration rather than zero
                // programs, so callers never see 0 from an empty pair.
                throw new InvalidOperationException("Program configuration is invalid");
            }
        }

        /// <summary>
        /// Same side rules as GetProgramCount, but reports the slot capacity of each instrument
        /// rather than how many programs are filled, so 2 filled of 4 slots gives 4 here.
        /// </summary>
        public static int GetMaxProgramCount(Sideable<InstrumentPrograms> config) 
        {
            if (config.Left != null && config.Right != null) 
            {
                int left = config.Left.MaxSlotCount;
                int right = config.Right.MaxSlotCount;

                return Math.Max(left, right);
            }

            if (config.Left != null) 
            {
                return config.Left.MaxSlotCount;
            }

            if (config.Right != null) 
            {
                return config.Right.MaxSlotCount;
            }

            throw new InvalidOperationException("Program configuration is invalid");
        }

        /// <summary>
        /// Retrieves the active program from the specified program-manager.
        /// </summary>
        /// <param name="programManager">The program-manager.</param>
        /// <returns>The active program or {@code null}, if no program-configurations are available.</returns>
        public static ProgramTemplate GetActiveProgramTemplate(this IProgramManager programManager, string fittingSessionId)
        {
            var slotId = programManager.GetActiveProgram(fittingSessionId);
            // Conversion runs before the None check because ToProgramIndex maps None to -1 without
            // throwing; any other slot outside Program1 to Program4, such as ActiveProgram, throws
            // here instead.
            var activeProgram = slotId.ToProgramIndex();
            if (slotId == ProgramSlot.None)
            {
                return null;
            }

            // Takes the first side whose program at that index exists and is not a shadow, so a
            // shadow copy on one side falls through to the real program on the other; if none
            // qualifies the result is null.
            var x = programManager.
                        GetCurrentConfiguration(fittingSessionId).AsEnumerable().
                            FirstOrDefault(cfg =>
                            cfg.Programs.Length > activeProgram
                            && !cfg.Programs[activeProgram].ProgramValue.IsShadow);

            return x?.Programs[activeProgram]?.ProgramValue;
        }

        /// <summary>
        /// Retrieves the program in the specified slot from the specified program-manager.
        /// </summary>
        /// <param name="programManager">The program-manager.</param>
        /// <returns>The program or {@code null}, if no program-configurations are available.</returns>
        public static ProgramTemplate GetProgramTemplate(this IProgramManager programManager, string fittingSessionId, ProgramSlot programSlot)
        {
            // Same order as in GetActiveProgramTemplate: None returns null, while ActiveProgram or
            // special slots throw in ToProgramIndex.
            var programIndex = programSlot.ToProgramIndex();
            if (programSlot == ProgramSlot.None)
            {
                return null;
            }

            var x = programManager.
                        GetCurrentConfiguration(fittingSessionId).AsEnumerable().
                            FirstOrDefault(cfg =>
                            cfg.Programs.Length > programIndex
                            && !cfg.Programs[programIndex].ProgramValue.IsShadow);

            return x?.Programs[programIndex]?.ProgramValue;
        }

        /// <summary>
        /// Converts the program number to a program slot.
        /// </summary>
        /// <param name="programNumber">The program number.</param>
        /// <returns>A program slot.</returns>
        public static ProgramSlot ToProgramSlot(this int programNumber) // 179 CustomLabelData and ClientReportProgramData call it on the zero-based number
        {
            // Zero based number to slot: 0 gives Program1 and 3 gives Program4; anything outside 0
            // to 3, including negatives, yields None rather than an error.
            switch (programNumber)
            {
                case 0: return ProgramSlot.Program1;
                case 1: return ProgramSlot.Program2;
                case 2: return ProgramSlot.Program3;
                case 3: return ProgramSlot.Program4;

                default: return ProgramSlot.None;
            }
        }

        public static ProgramSlot ToProgramSlot(this string programName) // 179 MaxWearingTimetableViewModel calls it on a trimmer path's program part
        {
            // Match is exact and case sensitive, so "program1" yields None.
            switch (programName) 
            {
                case "ActiveProgram": return ProgramSlot.ActiveProgram;
                case "Program1": return ProgramSlot.Program1;
                case "Program2": return ProgramSlot.Program2;
                case "Program3": return ProgramSlot.Program3;
                case "Program4": return ProgramSlot.Program4;
                default: return ProgramSlot.None;
            }
        }

        /// <summary>
        /// Converts a program slot to its corresponding program number.
        /// </summary>
        /// <param name="slot">The program slot to convert.</param>
        /// <returns>The corresponding program number.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when the slot value is not recognized.</exception>
        /// <remarks>
        /// <para>Firmware expects 0,1,2,3 (as zero based), but the Phoenix business logic uses 1,2,3,4. 
        /// To keep the firmware happy, we need to remove 1 from the program.</para>        
        /// </remarks>
        public static int ToProgramIndex(this ProgramSlot slot)
        {
            // Inverse of ToProgramSlot(int) for the four regular slots; None gives -1 so callers
            // can test for it, and every other slot value throws.
            switch (slot)
            {
                case ProgramSlot.None: return -1;
                
                case ProgramSlot.Program1: return 0;
                case ProgramSlot.Program2: return 1;
                case ProgramSlot.Program3: return 2;
                case ProgramSlot.Program4: return 3;

                default: throw new ArgumentOutOfRangeException("slot");
            }
        }

        /// <summary>
        /// Checks if a program slot identifier provided is a special program slot
        /// </summary>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public static bool IsSpecialProgramSlot(ProgramSlot slotId)
        {
            switch(slotId)
            {
                case ProgramSlot.SpecialProgramForWirelessStreaming : 
                case ProgramSlot.SpecialProgramForTelecoil :
                    return true;
                default: 
                    return false;
            }
        }

        /// <summary>
        /// Returns true if an accessory would be able to change programs for the selection
        /// EAF-3196: for T&E, an accessory would be to press buttons.
        /// </summary>
        /// <param name="selectionSupport"></param>
        /// <param name="config"></param>
        /// <param name="minimumPrograms"></param>
        /// <returns></returns>
        public static bool NeedAccessoryToChangeProgram(Lazy<ISelectionSupport> selectionSupport, Sideable<InstrumentPrograms> config, int minimumPrograms = 2)
        {
            // Defaults to false, so an instrument with neither push button nor wireless, or too
            // few programs, never requires the accessory.
            var rValue = false;
            // if left or right instrument have more than minimumPrograms programs, then there could be 
            // reason to need a p.b. accessory to change program.
            if ((config.Left != null && config.Left.Programs.Count() >= minimumPrograms) || (config.Right != null && config.Right.Programs.Count() >= minimumPrograms))
            {
                var activeCriteriaPairs = selectionSupport.Value.Instruments;
                

                // Push button is checked first and wins: if any selected instrument has one, no
                // accessory is needed even when another supports wireless.
                if (activeCriteriaPairs.Any((p) => p.InstrumentId.PushButton() != InstrumentFeatures.NoPushButtonFeatureName))
                {
                    /* if the currently selectd instrument has a push button, then it is able to remote programs. */
                    rValue = false;
                }
                else if (activeCriteriaPairs.Any((p) => p.InstrumentId.WirelessRF() != InstrumentFeatures.NoWirelessRFFeatureName))
                {
                    /* if the currently selectd instrument supports wireless, then it is able to remote programs, but requires the accessory */
                    rValue = true;
                }
            }

            return rValue;
        }

        /// <summary>
        /// Returns one slot per program index found on any present side, without duplicates, so 2
        /// programs left and 3 right give Program1 to Program3.
        /// </summary>
        public static IEnumerable<ProgramSlot> GetCurrentProgramsSlots(this IProgramManager programManager, string sessionId)
        {
            var programsResponse = programManager.GetCurrentConfiguration(sessionId);
            var slots = new List<ProgramSlot>();

            foreach (var side in programsResponse.StrictSides())
            {
                var programs = programsResponse.Value(side);

                for (var programIndex = 0; programIndex < programs.Programs.Length; programIndex++)
                {
                    slots.Add(ProgramManagerHelper.ToProgramSlot(programIndex));
                }
            }

            return slots.Distinct();
        }
    }
}
