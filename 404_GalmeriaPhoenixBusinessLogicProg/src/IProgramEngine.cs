/*
 * Every call takes the session's SessionData. Most edits report success as a bool, and Edit, Copy,
 * CopyProgramsAssignment, Delete, Swap and Move each have a matching Can query. Add returns
 * nothing, and its CanAdd check is asked per StrictSide rather than per configuration.
 */
namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
	/// <summary>
	/// The program engine: adds, edits, copies, moves and deletes the programs (slots) of a
	/// session's instruments, and keeps their labels, linking and active program.
	/// </summary>
	public interface IProgramEngine
	{
		void EnforceShadowProgramsRules(SessionData data);

		/// <summary>
		/// Unlike the shadow-program rules, this needs both the original and the current session
		/// data.
		/// </summary>
		void EnforceTrimmerRules(SessionData originalData, SessionData data);

		/// <summary>
		/// baseProgram defaults to ProgramSlot.None and skipProgramSwitchEnabling to false. Success
		/// is not reported through a return value.
		/// </summary>
		void Add(SessionData data, Sideable<SlotConfiguration> configuration, ProgramSlot baseProgram = ProgramSlot.None, bool skipProgramSwitchEnabling = false);

		/// <summary>
		/// Hands back a ReprescriptionCases value through the out parameter, as Swap and Move do;
		/// Copy and Delete do not.
		/// </summary>
		bool Edit(SessionData data, Sideable<SlotConfiguration> configuration, ProgramSlot slotId, out ReprescriptionCases represcriptionCases,
			ProgramSlot? baseProgram = null);

		bool Copy(SessionData data, ProgramSlot source, ProgramSlot destination);

		bool CopyProgramsAssignment(SessionData data, StrictSide source, StrictSide destination);

		bool Delete(SessionData data, ProgramSlot slotId);

		/// <summary>
		/// Swap and Move take the medium connection, which CanSwap and CanMove do not.
		/// </summary>
		bool Swap(SessionData data, ProgramSlot source, ProgramSlot destination, MediumConnectionSession mediumConnection, out ReprescriptionCases represcriptionCases);

		bool Move(SessionData data, ProgramSlot source, ProgramSlot destination, MediumConnectionSession mediumConnection, out ReprescriptionCases represcriptionCases);

		void SetActiveProgram(SessionData data, ProgramSlot slotId, bool persistToInstruments = true);

		ProgramSlot GetActiveProgram(SessionData data);

		Sideable<InstrumentPrograms> GetCurrentConfiguration(SessionData data);

		ProgramConfig[] GetAvailablePrograms(SessionData data);

		bool GetProgramLinking(SessionData data);

		void SetProgramLinking(SessionData data, bool enable);

		bool SetDefaultLabel(SessionData data, string label);

		/// <summary>
		/// Because of params, callers may pass one, several or no SlotDescription values.
		/// </summary>
		bool SetSlotDescriptions(SessionData data, params SlotDescription[] slotDescriptions);

		void ClearProgramLabelsFromProdRegs(SessionData data, ProgramId[] currentPrograms);

		/// <summary>
		/// standardProgramsOnly is optional here (false by default), but GetProgramLabelMismatch
		/// and AlignProgramLabels must be given it explicitly.
		/// </summary>
		SlotDescription[] GetSlotDescriptions(SessionData data, bool standardProgramsOnly = false);

		Sideable<SlotDescription[]> GetProgramLabelMismatch(SessionData data, bool standardProgramsOnly);

		void AlignProgramLabels(SessionData data, StrictSide sourceSide, bool standardProgramsOnly);

		bool CanAdd(SessionData data, StrictSide side);

		int GetMaxNumberOfSlots(SessionData data, StrictSide side);

		bool CanEdit(SessionData data, Sideable<SlotConfiguration> configuration, ProgramSlot slotId);

		bool CanCopy(SessionData data, ProgramSlot source, ProgramSlot destination);

		bool CanCopyProgramsAssignment(SessionData data, StrictSide source, StrictSide destination);

		bool CanDelete(SessionData data, ProgramSlot slotId);

		bool CanSwap(SessionData data, ProgramSlot source, ProgramSlot destination);

		bool CanMove(SessionData data, ProgramSlot source, ProgramSlot destination);

		Sideable<ProgramSlot[]> SetRationaleBasedOnClientsProfile(SessionData data);

		string[] GetProgramTemplatesBasedOnTarget(SessionData data, SlotConfiguration[] slotConfiguration);
	}
}
