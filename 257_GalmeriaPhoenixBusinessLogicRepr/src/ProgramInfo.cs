using System;
using System.Collections.Generic;
using System.Linq;

// using Syrora.MpConfig.Contracts;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
	/// <summary>
	/// This class wraps the selected programs and instruments on each side to enable easy validations and processing
	/// </summary>
	internal class ProgramInfo : Sideable<SideProgramInfo>
	{
		/// <summary>
		///  Constructor
		/// </summary>
		/// <param name="selectedPrograms"></param>
		/// <param name="instrumentSelection"></param>
		public ProgramInfo(ProgramSlot[] selectedPrograms, Sideable<InstrumentSelectionData> instrumentSelection)
		{
			// Left and Right stay null when validation fails (returns -1), so callers must check
			// IsValid before using the sides.
			if (ValidateInstrumentSelection(instrumentSelection) > 0)
			{
                // The processed selection is shared by both sides; each side then adds only its
                // own P1-derived programs.
                ProgramId[] processedSelection = ProcessProgramSelection(selectedPrograms, instrumentSelection);
                Left = CreateSideProgramInfo(processedSelection, instrumentSelection.Left);
                Right = CreateSideProgramInfo(processedSelection, instrumentSelection.Right);
			}
		}

        /// <summary>
        /// Creates the programs for the fitting depending on which programs are selected in the UI and if the side is 
        /// configured.
        ///
        /// If program P1 is selected, the standard programs of the side that are calculated from P1 are added
        /// when they are not already selected.
        /// </summary>
        /// <param name="selectedPrograms"></param>
        /// <param name="instrumentSelection"></param>
        /// <returns></returns>
        private static SideProgramInfo CreateSideProgramInfo(ProgramId[] selectedPrograms,
            InstrumentSelectionData instrumentSelection)
        {
            // Copied so each side can append its own derived programs without altering the shared
            // array.
            var programs = new List<ProgramId>(selectedPrograms);

            // If "Other Programs" has been selected
            if (instrumentSelection != null && selectedPrograms.Contains(ProgramId.P1))
            {
                programs.AddRange(GetProgramsDependentOnP1(instrumentSelection, selectedPrograms));
            }

            SideProgramInfo sideProgramInfo = new SideProgramInfo(programs.ToArray(), instrumentSelection);
            return sideProgramInfo;
        }

        /// <summary>
        /// Returns the standard programs that are calculated from P1 and are not already selected
        /// </summary>
        /// <param name="instrumentSelection"></param>
        /// <param name="selectedPrograms"></param>
        /// <returns></returns>
        private static List<ProgramId> GetProgramsDependentOnP1(InstrumentSelectionData instrumentSelection,
            ProgramId[] selectedPrograms)
        {
            var programs = new List<ProgramId>();

            var standardPrograms = instrumentSelection.Programs.ProgramSetups.Where(p => p.ProgramId.IsStandardProgram());
            foreach (var standardProgram in standardPrograms)
            {
                // Only standard programs whose template is shadow-calculated derive from P1; the
                // contains check keeps a program already selected from being added twice.
                if (standardProgram.ProgramTemplate.Equals("PTM.Template.ShadowCalculated") &&
                    !selectedPrograms.Contains(standardProgram.ProgramId))
                {
                    programs.Add(standardProgram.ProgramId);
                }
            }

            return programs;
        }

		public bool IsValid { get; private set; }
		public string ErrorInfo { get; private set; }

		/// <summary>
		/// Converts the real ProgramSlot enum value into the psuedo ProgramSlot value P1.  Background programs are added
		/// if P1 is slected.
		/// </summary>
		/// <param name="programs"></param>
		/// <param name="instrumentSelection"></param>
		/// <returns></returns>
		private static ProgramId[] ProcessProgramSelection(ProgramSlot[] programs, Sideable<InstrumentSelectionData> instrumentSelection)
		{
			List<ProgramId> selectedPrograms = new List<ProgramId>();

			// A null selection means all four slots P1 to P4 are chosen.
			if (programs == null)
			{
				// This means that this wasn't scripted so hardcode the programs.
				selectedPrograms.AddRange(new[] { ProgramId.P1, ProgramId.P2, ProgramId.P3, ProgramId.P4 });
			}
			else
			{
				foreach (var program in programs)
				{
					// Slots outside P1 to P4 are ignored without error.
					switch (program)
					{
						case ProgramSlot.P1:
							selectedPrograms.Add(ProgramId.P1);
							break;
						case ProgramSlot.P2:
							selectedPrograms.Add(ProgramId.P2);
							break;
						case ProgramSlot.P3:
							selectedPrograms.Add(ProgramId.P3);
							break;
						case ProgramSlot.P4:
							selectedPrograms.Add(ProgramId.P4);
							break;
					}
				}
			}

			// Background programs are added only with P1, because they are calculated from it.
			if (selectedPrograms.Contains(ProgramId.P1))
			{
				// add all programs for the instrument
				var nonUserPrograms = GetNonUserPrograms(instrumentSelection);
				// Background programs found on the instrument are appended after the selected
				// slots, so the array order is selection first, then background.
				if (nonUserPrograms != null)
				{
					selectedPrograms.AddRange(nonUserPrograms);
				}
			}

			return selectedPrograms.ToArray();
		}

		/// <summary>
		/// Not user programs are all standard programs (e.g. not background programs)
		/// </summary>
		/// <param name="instrumentSelection"></param>
		/// <returns></returns>
		private static ProgramId[] GetNonUserPrograms(Sideable<InstrumentSelectionData> instrumentSelection)
		{
			// Only the first configured side is read, so the background programs P4 to P7 are
			// taken from one ear and reused for both; this relies on both sides having matching
			// setups.
			StrictSide side = instrumentSelection.StrictSides().FirstOrDefault();
			var programs = instrumentSelection.Value(side).Programs.ProgramSetups.Where(p => p.ProgramId == ProgramId.Program4 ||
				p.ProgramId == ProgramId.Program5 || p.ProgramId == ProgramId.Program6 || p.ProgramId == ProgramId.Program7).Select(p => p.ProgramId).ToArray();

			return programs;
		}

		/// <summary>
		/// Returns the shared program count, or -1 after setting ErrorInfo. A missing side is
		/// skipped, but if both sides are null the right side is dereferenced and throws.
		/// </summary>
		private int ValidateInstrumentSelection(Sideable<InstrumentSelectionData> instrumentSelection)
		{
			InstrumentSelectionData leftInstrumentSelection = instrumentSelection.Left;
			InstrumentSelectionData  rightInstrumentSelection = instrumentSelection.Right;
			int programCount;
			if (leftInstrumentSelection == null)
			{
				programCount = rightInstrumentSelection.Programs.ProgramSetups.Length;
			}
			else if (rightInstrumentSelection == null)
			{
				programCount = leftInstrumentSelection.Programs.ProgramSetups.Length;
			}
			else
			{
				programCount = leftInstrumentSelection.Programs.ProgramSetups.Length;
				int rightProgramCount = rightInstrumentSelection.Programs.ProgramSetups.Length;
				// Both ears must carry the same number of programs, e.g. 4 left and 5 right is
				// rejected.
				if (programCount != rightProgramCount)
				{
					this.ErrorInfo = "Different number of programs on the two sides!";
					this.IsValid = false;
					return -1;
				}
			}

			// Zero programs is rejected even when both sides agree.
			if (programCount == 0)
			{
				this.ErrorInfo = "No programs in the instruments!";
				this.IsValid = false;
				return -1;
			}

			this.IsValid = true;
			this.ErrorInfo = String.Empty;

			return programCount;
		}
	}	
}
