/*
 * Works out which programs must be re-prescribed after a patient profile update, and why. The
 * public entry point runs a fixed sequence of checks against a ProfileComparer. Each check may
 * append ReprescriptionCase entries to one shared list, and each entry pairs a cause with the
 * per-side program slots it affects. Some checks assign slots to every instrument side. Others
 * pick only programs whose rationale name matches, and the age check compares predicted RECD
 * spectra before and after the change through the real ear engine.
 */
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine;

using Galmeria.Phoenix.BusinessLogic;

static class ClientUpdateReprescribeHelper
{
	/// <summary>
	/// A null comparer returns an empty array. Otherwise the order of the calls below fixes the
	/// order of cases in the result, and several causes can yield separate cases that cover the
	/// same programs.
	/// </summary>
	public static ReprescriptionCase[] GetReprescriptionCasesForProfileUpdate(IRealEarEngine realEarEngine, SessionData sessionData, ProfileComparer? comparer)
	{
		var represcriptionCases = new List<ReprescriptionCase>();
		if (comparer != null)
		{
			// Without an instrument selection this is an empty array, so the side-driven checks
			// still add their case but assign no programs to it.
			var instrumentStrictSides = sessionData.InstrumentSelection?.StrictSides().ToArray() ?? [];
			CheckExperienceChangedAnySide(comparer, represcriptionCases, instrumentStrictSides);
			CheckAdultToChildAgeChange(comparer, represcriptionCases, instrumentStrictSides);
			CheckAgeChange(realEarEngine, sessionData, comparer, represcriptionCases);
			CheckGenderOrLanguageChanged(sessionData, comparer, represcriptionCases);
			CheckLanguageChangedToOrFromJapanese(sessionData, comparer, represcriptionCases);
			CheckRationaleChanged(sessionData.InstrumentSelection, comparer, represcriptionCases);
			CheckPersonalizationRuleChanged(comparer, represcriptionCases, instrumentStrictSides);
		}
		return represcriptionCases.ToArray();
	}

	private static void CheckExperienceChangedAnySide(ProfileComparer comparer, List<ReprescriptionCase> represcriptionCases, StrictSide[] instrumentStrictSides)
	{
		//Why we need this: When batch or prescription tab is loaded without prescriptionSuggestion, the experience should be based on patient's
		//experience value. If the experience values are different from original profile, represcribe.

		if (comparer.ExperienceChangedAnySide)
		{
			// The case is added first and its Programs are filled in place afterwards. Only sides
			// whose experience changed get all user programs; if only the left changed, the right
			// stays unassigned.
			var represcribeCase = new ReprescriptionCase(ReprescriptionCause.ExperienceChange, new Sideable<ProgramSlot[]>());
			represcriptionCases.Add(represcribeCase);

			foreach(var side in instrumentStrictSides)
			{
				if (comparer.ExperienceChange.Value(side))
				{
					represcribeCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
				}
			}
		}
	}

	private static void CheckAdultToChildAgeChange(ProfileComparer comparer, List<ReprescriptionCase> represcriptionCases, StrictSide[] instrumentStrictSides)
	{
		if (comparer.AdultToChildAgeChange)
		{
			var represcribeCase = new ReprescriptionCase(ReprescriptionCause.ChangeToChildAge, new Sideable<ProgramSlot[]>());
			represcriptionCases.Add(represcribeCase);

			foreach (var side in instrumentStrictSides)
			{
				represcribeCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
			}
		}
	}

	private static void CheckAgeChange(IRealEarEngine realEarEngine, SessionData sessionData, ProfileComparer comparer, List<ReprescriptionCase> represcriptionCases)
	{
		// ClientData and ClinicalPatient are assumed non-null here. The RECD comparison runs only
		// when real ear data exists.
		if (comparer.AgeChange && sessionData.ClientData!.ClinicalPatient!.RealEarData != null)
		{
			ReprescribeIfPredictedRecdChanged(realEarEngine, sessionData, comparer.WasChild, comparer.OriginalAgeInMonths, comparer.OriginalGender, represcriptionCases);
		}
	}

	private static void CheckGenderOrLanguageChanged(SessionData sessionData, ProfileComparer comparer, List<ReprescriptionCase> represcriptionCases)
	{
		if (comparer.LanguageTonalityChanged || comparer.GenderChange)
		{
			// NAL-NL2 programs react to a tonality change, and the Bernafit programs below react
			// to an ISO group change. A gender change passes both conditions, so it can produce
			// two cases, both with cause GenderChange.
			var programsWithRationaleNAL2 = GetAllProgramsWithRationale(sessionData, "FVM.FittingRationale.NALNL2");
			// Null means no side has a matching program, so no case is added.
			if (programsWithRationaleNAL2 != null)
			{
				var represcribeCase = new ReprescriptionCase(comparer.GenderChange ? ReprescriptionCause.GenderChange : ReprescriptionCause.LanguageChange, programsWithRationaleNAL2);
				represcriptionCases.Add(represcribeCase);
			}
		}
		if (comparer.LanguageIsoGroupChanged || comparer.GenderChange)
		{
			var programsWithRationaleBernafit = GetAllProgramsWithRationale(sessionData, ["FVM.FittingRationale.BernafitNL", "FVM.FittingRationale.BernafitComfort"]);
			if (programsWithRationaleBernafit != null)
			{
				var represcribeCase = new ReprescriptionCase(comparer.GenderChange ? ReprescriptionCause.GenderChange : ReprescriptionCause.LanguageChange, programsWithRationaleBernafit);
				represcriptionCases.Add(represcribeCase);
			}
		}
	}

	private static void CheckLanguageChangedToOrFromJapanese(SessionData sessionData, ProfileComparer comparer, List<ReprescriptionCase> represcriptionCases)
	{
		if(comparer.LanguageChangedToOrFromJapanese)
		{
			var programsWithRationaleVACPlus = GetAllProgramsWithRationale(sessionData, "FVM.FittingRationale.VACPlus");
			if (programsWithRationaleVACPlus != null)
			{
				var represcribeCase = new ReprescriptionCase(ReprescriptionCause.LanguageChangedToOrFromJapanese, programsWithRationaleVACPlus);
				represcriptionCases.Add(represcribeCase);
			}
		}
	}

	private static void CheckRationaleChanged(Sideable<InstrumentSelectionData>? instruments, ProfileComparer comparer, List<ReprescriptionCase> represcriptionCases)
	{
		// Local helpers capture instruments and the result list; both run only after the null
		// check below.
		void AddReprescriptionCase(ReprescriptionCase represcriptionCase, ProgramSlot[] programs)
		{
			foreach (var side  in instruments!.StrictSides())
			{
				represcriptionCase.Programs.Assign(side, programs);
			}

			represcriptionCases.Add(represcriptionCase);
		}

		ProgramSlot[] GetStandardProgramsInInstruments()
		{
			var programSlots = new List<ProgramSlot>();
			foreach (var side in instruments!.StrictSides())
			{
				// The result is the union of standard slots across sides: slots already in
				// programSlots are skipped, and programs with no standard slot (default) are
				// dropped. The same combined array is later assigned to every side.
				programSlots.AddRange(instruments.Value(side).Programs.ProgramSetups
					.Select(program => new { program, programSlot = program.ProgramId.ToStandardProgramSlot() })
					.Where(x => x.programSlot != default && !programSlots.Contains(x.programSlot))
					.Select(r => r.programSlot));
			}

			return programSlots.ToArray();
		}

		if (instruments == null)
		{
			return;
		}

		// A patient rationale change covers all standard programs and takes precedence. The
		// age-driven P1 rationale change is considered only when it is absent.
		if (comparer.PatientRationaleChanged)
		{
			var programs = GetStandardProgramsInInstruments();
			AddReprescriptionCase(new ReprescriptionCase(ReprescriptionCause.RationaleChange, new Sideable<ProgramSlot[]>()), programs);
		}
		else if(comparer.P1RationaleChangedDueToAgeChange)
		{
			var p1Program = new ProgramSlot[] { ProgramSlot.P1 };
			AddReprescriptionCase(new ReprescriptionCase(ReprescriptionCause.RationaleChangeDueToAgeChange, new Sideable<ProgramSlot[]>()), p1Program);
		}
	}

	private static void CheckPersonalizationRuleChanged(ProfileComparer comparer, List<ReprescriptionCase> represcriptionCases, StrictSide[] instrumentStrictSides)
	{
		if (comparer.PersonalizationRuleChanged)
		{
			var represcribeCase = new ReprescriptionCase(ReprescriptionCause.PersonalizationChange, new Sideable<ProgramSlot[]>());
			represcriptionCases.Add(represcribeCase);

			foreach (var side in instrumentStrictSides)
			{
				// A personalization change re-prescribes only P1 on each side.
				represcribeCase.Programs.Assign(side, [ProgramSlot.P1]);
			}
		}
	}

	private static void ReprescribeIfPredictedRecdChanged(IRealEarEngine realEarEngine, SessionData sessionData, bool wasChild, int originalAge, GenderId originalGender, List<ReprescriptionCase> represcriptionCases)
	{
		if (sessionData.InstrumentSelection == null)
		{
			return;
		}

		var newAge = sessionData.ClientData!.ClinicalPatient!.AgeInMonths;
		// GrowingUpChildToAdult applies only when the patient was a child and the age in months
		// increased, e.g. 60 to 72. Any other age change, e.g. 72 to 60, gets DecreasingAge.
		var cause = wasChild && newAge > originalAge ? ReprescriptionCause.GrowingUpChildToAdult : ReprescriptionCause.DecreasingAge;
		var newGender = sessionData.ClientData!.ClinicalPatient!.Gender;

		// One case is shared by both sides. It is created lazily by the first side that qualifies
		// and is added to the list only if some side did.
		ReprescriptionCase? represcribeCase = null;
		foreach (var side in sessionData.InstrumentSelection.StrictSides())
		{
			var instrument = sessionData.InstrumentSelection.Value(side);
			var realEarData = sessionData.ClientData!.ClinicalPatient!.RealEarData!.Value(side);

			// This device type is re-prescribed on its side without any RECD comparison.
			if (instrument.InstrumentKey.HearingDeviceType() == "HIPC.HearingDeviceType.BAHS")
			{
				represcribeCase ??= new ReprescriptionCase(cause, new Sideable<ProgramSlot[]>());
				represcribeCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
			}
			else if (realEarData.DataOriginRECD == RealEarDataOrigin.Predicted)
			{
				// Both predictions use the current P1 rationale and the same measurement setup, so
				// only age and gender differ between them.
				var originalRationale = instrument.Programs[ProgramId.P1].RationaleName!;
				Spectrum oldPrediction = realEarEngine.GetPredictedRECD(instrument.InstrumentKey, originalAge, originalGender, originalRationale, RECDMeasurementSetup.Selection, null);
				Spectrum newPrediction = realEarEngine.GetPredictedRECD(instrument.InstrumentKey, newAge, newGender, originalRationale, RECDMeasurementSetup.Selection, null);
				// Identical predictions never trigger a case. Differing ones are still skipped
				// when the rationale is NAL-NL2 or DSL and the difference is small.
				if (!oldPrediction.Equals(newPrediction) && !IsBelowNAL2orDSLLimit(oldPrediction, newPrediction, originalRationale))
				{
					represcribeCase ??= new ReprescriptionCase(cause, new Sideable<ProgramSlot[]>());
					represcribeCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
				}
			}
		}
		if (represcribeCase != null)
		{
			represcriptionCases.Add(represcribeCase);
		}
	}

	private static bool IsBelowNAL2orDSLLimit(Spectrum a, Spectrum b, string rationaleName)
	{
		// The average absolute difference is taken over paired values; Zip stops at the shorter
		// spectrum. For example, differences 0.2, 0.4 and 0.6 average 0.4, which is below 0.5, so
		// no re-prescription is needed. If there are no paired values, Average throws.
		return (IsNALNl2(rationaleName) || IsDSL(rationaleName))
			&& a.Values.Zip(b.Values, (x, y) => Math.Abs(x - y)).Average() < 0.5;
	}

	public static bool IsDSL(string rationaleName)
	{
		return rationaleName == "FVM.FittingRationale.DSL50aAdult" || rationaleName == "FVM.FittingRationale.DSL50aPaed";
	}

	public static bool IsNALNl2(string rationaleName)
	{
		return rationaleName == "FVM.FittingRationale.NALNL2";
	}

	private static Sideable<ProgramSlot[]>? GetAllProgramsWithRationale(SessionData sessionData, string rationale)
	{
		return GetAllProgramsWithRationale(sessionData, [rationale]);
	}

	/// <summary>
	/// For each side, collects the standard slots whose program rationale is in the given names. A
	/// side with no match is left unassigned. The method returns null when there is no instrument
	/// selection or when no side matched.
	/// </summary>
	private static Sideable<ProgramSlot[]>? GetAllProgramsWithRationale(SessionData sessionData, string[] rationale)
	{
		if (sessionData.InstrumentSelection == null)
		{
			return null;
		}
		Sideable<ProgramSlot[]>? programsWithRationale = null;
		foreach (var side in sessionData.InstrumentSelection.StrictSides())
		{
			var programSlots = new List<ProgramSlot>();
			foreach (var program in sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups)
			{
				var programSlot = program.ProgramId.ToStandardProgramSlot();
				// Programs without a standard slot (default) are never included.
				if (programSlot != default && rationale.Contains(program.RationaleName))
				{
					programSlots.Add(programSlot);
				}
			}

			if (programSlots.Count > 0)
			{
				programsWithRationale ??= new Sideable<ProgramSlot[]>();
				programsWithRationale.Assign(side, programSlots.ToArray());
			}
		}
		return programsWithRationale;
	}
}
