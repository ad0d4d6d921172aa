/*
 * Coordinates changes to the programs held in a SessionData: adding, editing, copying, deleting,
 * swapping and moving program slots, switching the active program, program linking, and program
 * labels and descriptions. Most public operations return early on null data, ask programManagement
 * whether the change is allowed, apply it through programManagement, let sessionDataAccessor
 * adjust the dependent session data, and let trimmerAccessor refresh labels. Mutating methods copy
 * the session data before touching it and finish with UpdateProdRegs or EnforceRules, which hand
 * the before and after states to trimmerAccessor. When the active slot changes, halAccessor is
 * told to activate the new one. Swap, Move and Edit can also return represcription cases for the
 * caller to act on.
 */
namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.BusinessLogic.CROSEngine;
	using Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
	using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;
	using Galmeria.Phoenix.Composition;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using ILogging = Galmeria.Phoenix.ApplicationService.LoggingService.ILogging;

	/// <summary>
	/// Composed as a single shared IProgramEngine instance, so no field holds per-session state;
	/// each public method works only on the SessionData it is given.
	/// </summary>
	[Export(typeof(IProgramEngine), IsSingleton = true)]
	internal class ProgramEngine : IProgramEngine, ILoggable
	{
		private readonly ISessionDataAccessor sessionDataAccessor;
		/// <summary>
		/// Decides whether add, edit, copy, delete, swap and move are allowed, performs them on the
		/// program setups, and reads and sets the active program.
		/// </summary>
		private readonly IProgramManagement programManagement;
		/// <summary>
		/// Reads program counts, available configurations and per-side user programs from the
		/// session, and builds the configuration that Add copies from a base program.
		/// </summary>
		private readonly ISessionInterpreter sessionInterpreter;
		/// <summary>
		/// Applies program-switch, label, shadow-program and trimmer rules to the session data and
		/// its registers.
		/// </summary>
		private readonly ITrimmerAccessor trimmerAccessor;
		/// <summary>
		/// Used here only to activate a program slot after the active program has changed.
		/// </summary>
		private readonly IHalAccessor halAccessor;
		/// <summary>
		/// Used here only to carry adjusted gain over from P1 into newly added or edited slots.
		/// </summary>
		private readonly IReprescribeEngine represcribeEngine;
		/// <summary>
		/// Runs the general local-control validation at the end of ValidateLocalControls.
		/// </summary>
		private readonly IValidateLocalControls localControlValidation;
		/// <summary>
		/// Keeps the tinnitus state of each side's registers in step during UpdateProdRegs.
		/// </summary>
		private readonly IProgramInfoHandler programInfoHandler;
		/// <summary>
		/// Tells Edit whether each program carries its own rationale, which decides between
		/// flagging a represcription and taking the client's rationale.
		/// </summary>
		private readonly IConfigurationAccessor configurationAccessor;
		/// <summary>
		/// Used only to set the initial source mixing for an added or edited slot.
		/// </summary>
		private readonly ICROSEngine crosEngine;

		///<inheritdoc />
		/// <summary>
		/// Gets/sets the instance to use for logging
		/// </summary>
		public ILogging Logging { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgramEngine"/> class.
		/// </summary>
		/// <param name="programInfoHandler"><see cref="IProgramInfoHandler"/> instance</param>
		/// <param name="localControlValidation"><see cref="IValidateLocalControls"/> instance</param>
		/// <param name="represcribeEngine"><see cref="IReprescribeEngine"/> instance</param>
		/// <param name="halAccessor"><see cref="IHalAccessor"/> instance</param>
		/// <param name="trimmerAccessor"><see cref="ITrimmerAccessor"/> instance</param>
		/// <param name="sessionInterpreter"><see cref="ISessionInterpreter"/> instance</param>
		/// <param name="programManagement"><see cref="IProgramManagement"/> instance</param>
		/// <param name="sessionDataAccessor"><see cref="ISessionDataAccessor"/> instance</param>
		/// <param name="configurationAccessor"><see cref="IConfigurationAccessor"/> instance</param>
		/// <param name="crosEngine"><see cref="ICROSEngine"/> instance</param>
		/// <param name="logging">(Optional) <see cref="ILogging"/> instance</param>
		[ImportingConstructor]
		public ProgramEngine(
			IProgramInfoHandler programInfoHandler,
			IValidateLocalControls localControlValidation,
			IReprescribeEngine represcribeEngine,
			IHalAccessor halAccessor,
			ITrimmerAccessor trimmerAccessor,
			ISessionInterpreter sessionInterpreter,
			IProgramManagement programManagement,
			ISessionDataAccessor sessionDataAccessor,
			IConfigurationAccessor configurationAccessor,
			ICROSEngine crosEngine,
			[Instance(IsOptional = true)] ILogging<ProgramEngine> logging = null)
		{
			this.programInfoHandler = programInfoHandler;
			this.localControlValidation = localControlValidation;
			this.represcribeEngine = represcribeEngine;
			this.halAccessor = halAccessor;
			this.trimmerAccessor = trimmerAccessor;
			this.sessionInterpreter = sessionInterpreter;
			this.programManagement = programManagement;
			this.sessionDataAccessor = sessionDataAccessor;
			this.configurationAccessor = configurationAccessor;
			this.crosEngine = crosEngine;

			// The logging import is optional, so this may be null.
			Logging = logging;
		}

		///<inheritdoc/>
		public void EnforceShadowProgramsRules(SessionData data)
		{
			// Public entry to the shadow-program rules; UpdateProdRegs also runs it after each
			// structural change.
			trimmerAccessor.EnforceShadowProgramsRules(data);
		}

		///<inheritdoc/>
		public void EnforceTrimmerRules(SessionData originalData, SessionData data)
		{
			// The pre-change snapshot comes first so the trimmer rules can compare old and new
			// state; EnforceRules routes every internal rule pass through here.
			trimmerAccessor.EnforceTrimmerRules(originalData, data);
		}

		///<inheritdoc/>
		public void Add(SessionData data, Sideable<SlotConfiguration> configuration, ProgramSlot baseProgram, bool skipProgramSwitchEnabling)
		{
			// A null session is ignored without logging, and no rules run.
			if (data is null)
			{
				return;
			}

			// Snapshot taken before any change; UpdateProdRegs compares it with the final state at
			// the end.
			SessionData sessionDataBefore = data.Copy();

			// Lets programManagement drop sides of the request that cannot take another program;
			// the callback asks CanAdd for the side and ignores the side configuration and slot it
			// is handed.
			programManagement.RemoveConfigurationIfNecessary(configuration, data,
				(
					(SlotConfiguration sideConfig, StrictSide side, ProgramSlot? slot, SessionData sessionData)
					=>
					programManagement.CanAdd(side, sessionData)));

			// AddExecute refuses empty, shadow-only or incompatible requests and instruments that
			// are full; only when it has added the program does the prescription work below run.
			if (AddExecute(configuration, data))
			{
				// The new program sits after the existing ones, so its slot is derived from the
				// user program count taken after the add.
				ProgramSlot newProgramSlot = NewProgramSlot(data);
				bool basedOnTarget = IsBasedOnTarget(data, configuration, baseProgram);

				// The new slot copies a base program either when a base was given and no requested
				// general template carries a rationale different from the base's, or when the
				// request is based on target; otherwise it is prescribed on its own.
				if ((baseProgram != ProgramSlot.None && !ProgramTemplateGeneralWithDifferentFittingRationaleThanInBaseProgram(configuration, data, baseProgram)) || basedOnTarget)
				{
					if (basedOnTarget)
					{
						// In this branch, a target-based request copies from P2 whatever base the
						// caller passed.
						baseProgram = ProgramSlot.P2;
					}

					// The base program's configuration is prepared for the new slot, then the
					// requested template replaces the base's template in it.
					Sideable<SlotConfiguration> configurationToCopy = sessionInterpreter.PrepareConfigurationToCopy(data, baseProgram, newProgramSlot);
					Sideable<SlotConfiguration> configurationToUse = UseConfigurationProgramValue(configuration, configurationToCopy);

					// The copied configuration must be applied to the new slot before the slot is
					// prescribed.
					EditExecute(configurationToUse, newProgramSlot, data);
					sessionDataAccessor.Prescribe(data, newProgramSlot);

					// Only programs not based on target inherit P1's adjusted gain, on the sides
					// where the configuration being used has a value.
					if (!basedOnTarget)
					{
						Sideable<ProgramSlot[]> slot = new Sideable<ProgramSlot[]>
						{
							Left = configurationToUse.HasSide(StrictSide.Left) ? new[] { newProgramSlot } : null,
							Right = configurationToUse.HasSide(StrictSide.Right) ? new[] { newProgramSlot } : null
						};

						represcribeEngine.TransferAdjustedGainFromP1(data, slot);
					}
				}
				else
				{
					// No usable base: the new slot gets a fresh prescription.
					sessionDataAccessor.Prescribe(data, newProgramSlot);
				}

				// Adding the second program (P2) turns on the program switch, unless the caller
				// asks to skip this.
				if (!skipProgramSwitchEnabling && newProgramSlot == ProgramSlot.P2)
				{
					trimmerAccessor.EnableProgramSwitch(data);
				}

				// Source mixing for the new slot is set after its prescription, using the first
				// side of the register configuration.
				HandleCrosSourceMixing(data, newProgramSlot);
				trimmerAccessor.TakeLabelsFromSessionData(data);
			}

			// Runs even when AddExecute refused the add, so every non-null call ends with a rule
			// pass.
			UpdateProdRegs(sessionDataBefore, data);
		}

		///<inheritdoc/>
		public bool Edit(SessionData data, Sideable<SlotConfiguration> configuration, ProgramSlot slotId, out ReprescriptionCases represcriptionCases,
			ProgramSlot? baseProgram = null)
		{
			// Stays null unless a rationale change on the edited slot calls for represcription.
			represcriptionCases = null;
			if (data is null)
			{
				return false;
			}

			SessionData sessionDataBefore = data.Copy();

			// Template and rationale of the slot on each side are remembered before editing so a
			// rationale-only change can be spotted afterwards; a side with too few user programs
			// is left unset.
			Sideable<string> oldProgramTemplate = new Sideable<string>();
			Sideable<string> oldRationaleName = new Sideable<string>();
			// The slot is converted to an index into the user programs, checked against each
			// side's count before use.
			int slotIdIndex = ProgramManagementToolBox.SlotToIndex(slotId);
			foreach (StrictSide side in data.InstrumentSelection.StrictSides())
			{
				if (slotIdIndex < ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection.Value(side).Programs.ProgramSetups))
				{
					ProgramSetup setup = ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection.Value(side).Programs.ProgramSetups, slotIdIndex);
					oldProgramTemplate.Assign(side, setup.ProgramTemplate);
					oldRationaleName.Assign(side, setup.RationaleName);
				}
			}

			// Sides are pruned with CanEdit only for two-sided requests; a one-sided request goes
			// straight to EditExecute.
			if (configuration.HasBoth())
			{
				programManagement.RemoveConfigurationIfNecessary(configuration, data,
					((sideConfig, side, slot, sessionData) => 
						programManagement.CanEdit(sideConfig, side, slotId, sessionData)));
			}

			// A refused edit returns false with no prescription and no rule pass.
			if (EditExecute(configuration, slotId, data))
			{
				Sideable<bool> suggestReprescription = new Sideable<bool>();
				foreach (StrictSide side in data.InstrumentSelection.StrictSides())
				{
					if (slotIdIndex < ProgramManagementToolBox.CountUserPrograms(data.InstrumentSelection.Value(side).Programs.ProgramSetups))
					{
						ProgramSetup targetProgramSetup = ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection.Value(side).Programs.ProgramSetups, slotIdIndex);
						// With a rationale per program, a slot that keeps its template but gets a
						// new rationale is flagged on that side; without it, the slot takes the
						// client's fitting rationale when one is set.
						if (configurationAccessor.HasRationalePerProgram())
						{
							if (targetProgramSetup.ProgramTemplate.Equals(oldProgramTemplate.Value(side)) && !targetProgramSetup.RationaleName.Equals(oldRationaleName.Value(side)))
							{
								suggestReprescription.Assign(side, true);
							}
						}
						else if (data.ClientData.ClinicalPatient.FittingRationaleId != null)
						{
							targetProgramSetup.RationaleName = data.ClientData.ClinicalPatient.FittingRationaleId;
						}
					}
				}

				// Flagged sides are not prescribed now; the caller receives represcription cases
				// instead. Without a flag, the slot is prescribed immediately.
				if (suggestReprescription.Left || suggestReprescription.Right)
				{
					represcriptionCases = GetRationaleChangedReprescriptionCases(data, slotId, suggestReprescription);
				}
				else
				{
					sessionDataAccessor.Prescribe(data, slotId);
				}

				// Gain is taken from P1 only when a base other than the edited slot was given, no
				// requested general template has a rationale differing from the base's, and the
				// request is not based on target. Unlike Add, the slot array follows the sides in
				// the instrument selection.
				if (baseProgram.HasValue && baseProgram.Value != ProgramSlot.None && slotId != baseProgram.Value
					&& !ProgramTemplateGeneralWithDifferentFittingRationaleThanInBaseProgram(configuration, data, baseProgram.Value)
					&& !IsBasedOnTarget(data, configuration, baseProgram.Value))
				{
					Sideable<ProgramSlot[]> slot = new Sideable<ProgramSlot[]>
					{
						Left = data.InstrumentSelection.HasSide(StrictSide.Left) ? new[] { slotId } : null,
						Right = data.InstrumentSelection.HasSide(StrictSide.Right) ? new[] { slotId } : null
					};

					represcribeEngine.TransferAdjustedGainFromP1(data, slot);
				}

				// Labels are refreshed before source mixing here, the reverse of the order in Add.
				trimmerAccessor.TakeLabelsFromSessionData(data);
				HandleCrosSourceMixing(data, slotId);

				// Rule pass runs only on the successful path.
				UpdateProdRegs(sessionDataBefore, data);
				return true;
			}

			return false;
		}

		///<inheritdoc/>
		public bool Copy(SessionData data, ProgramSlot source, ProgramSlot destination)
		{
			if (data is null)
			{
				return false;
			}

			SessionData sessionDataBefore = data.Copy();

			// A refused copy is logged with the session id and returns false before anything
			// changes.
			if (!programManagement.CanCopy(source, destination, data))
			{
				this.Log().LogWarn("Invalid program source/destination for copying.", data.SessionId);

				return false;
			}

			// Setups are copied first; the dependent session data is then adjusted from source to
			// destination.
			programManagement.Copy(source, destination, data);
			sessionDataAccessor.CopyAdjust(data, source, destination);

			// With exactly two standard programs on the first side after the copy, the program
			// switch is turned on.
			if (GetUserProgramCount(data) == 2)
			{
				trimmerAccessor.EnableProgramSwitch(data);
			}

			trimmerAccessor.TakeLabelsFromSessionData(data);

			UpdateProdRegs(sessionDataBefore, data);

			return true;
		}

		///<inheritdoc/>
		public bool CopyProgramsAssignment(SessionData data, StrictSide source, StrictSide destination)
		{
			// Unlike the other operations, a null session here is logged.
			if (data is null)
			{
				this.Log().LogWarn("SessionData is null.");

				return false;
			}

			SessionData sessionDataBefore = data.Copy();

			// Setups and destination data are copied before ValidateLocalControls, which reads
			// tinnitus and local-control registers, and before the program assignment is
			// transferred.
			programManagement.CopyProgramSetups(source, destination, data);
			sessionDataAccessor.UpdateDestination(data, destination);
			ValidateLocalControls(data, source);
			trimmerAccessor.TakeLabelsFromSessionData(data);
			trimmerAccessor.TransferProgramsAssignment(source, destination, data);

			UpdateProdRegs(sessionDataBefore, data);
			// Autophone settings are put back from the pre-copy snapshot after the rule pass, so
			// their earlier values are what remain.
			trimmerAccessor.RestoreAutophoneSettings(sessionDataBefore, data);

			return true;
		}

		/// <inheritdoc cref="IProgramEngine.Delete"/>
		public bool Delete(SessionData data, ProgramSlot slotId)
		{
			if (data is null)
			{
				return false;
			}

			SessionData sessionDataBefore = data.Copy();

			// A refused delete is logged and returns false before any change.
			if (!programManagement.CanDelete(slotId, data))
			{
				this.Log().LogWarn("Can't delete program", data.SessionId);

				return false;
			}

			// The active slot is read before deletion so a change can be detected and sent to the
			// instrument afterwards.
			ProgramSlot prevActiveSlot = programManagement.GetActiveProgram(data);
			programManagement.Delete(slotId, data);
			sessionDataAccessor.DeleteAdjust(data, slotId);
			// Deleting renumbers the remaining slots, so the active program is moved to match.
			ChangeActiveProgramAfterDelete(prevActiveSlot, slotId, data);
			ProgramSlot activeSlot = programManagement.GetActiveProgram(data);
			// The instrument is told only when the active slot actually changed.
			if (activeSlot != prevActiveSlot)
			{
				halAccessor.ActivateProgramSlot(data, activeSlot);
			}

			trimmerAccessor.TakeLabelsFromSessionData(data);
			UpdateProdRegs(sessionDataBefore, data);

			// Runs after the rule pass, as the last step of a delete.
			trimmerAccessor.UpdateVCAfterDeleteProgram(data);

			return true;
		}

		///<inheritdoc/>
		public bool Swap(SessionData data, ProgramSlot source, ProgramSlot destination, MediumConnectionSession mediumConnection, out ReprescriptionCases represcriptionCases)
		{
			represcriptionCases = null;
			if (data is null)
			{
				return false;
			}

			SessionData sessionDataBefore = data.Copy();
			// An InvalidOperationException from CanSwap is logged, and the swap is refused as if
			// the check had failed.
			try
			{
				// Refusal, whether by a false result or an InvalidOperationException, leaves the
				// session unchanged.
				if (!programManagement.CanSwap(source, destination, data))
				{
					this.Log().LogWarn("Can't swap programs", data.SessionId);
					return false;
				}
			}
			catch (InvalidOperationException ex)
			{
				this.Log().LogWarn(ex.Message, data.SessionId);
				return false;
			}

			// Remembered so the instrument is only re-activated when the swap moved the active
			// program.
			ProgramSlot prevActiveSlot = programManagement.GetActiveProgram(data);
			programManagement.Swap(source, destination, data);
			sessionDataAccessor.SwapAdjust(data, source, destination);
			trimmerAccessor.TakeLabelsFromSessionData(data);
			// With swapping set, the active program follows whichever of the two slots it was in.
			ChangeActiveProgram(source, destination, data, true);

			// Only a swap involving P1 can change P1's rationale; if the two slots' rationales
			// differ on a side, non-general programs are synchronised and represcription cases for
			// them are returned.
			if (source == ProgramSlot.P1 || destination == ProgramSlot.P1)
			{
				Sideable<bool> rationalesAreDifferent = ProgramManagement.ProgramSlotRationalesAreDifferent(source, destination, data);
				if (rationalesAreDifferent.Left || rationalesAreDifferent.Right)
				{
					ProgramManagement.SynchronizeRationalesInNonGeneralPrograms(data);
					represcriptionCases = GetRationaleChangedReprescriptionCasesLinkedToP1(data, rationalesAreDifferent);
				}
			}

			ProgramSlot activeSlot = programManagement.GetActiveProgram(data);
			// When a connection exists, the new active slot is followed by a blocking delay on the
			// calling thread.
			if (prevActiveSlot != activeSlot)
			{
				halAccessor.ActivateProgramSlot(data, activeSlot);
				if (sessionDataAccessor.HasConnection(mediumConnection))
				{
					SoundArtifactMitigate(activeSlot);
				}
			}

			UpdateProdRegs(sessionDataBefore, data);

			return true;
		}

		/// <inheritdoc cref="IProgramEngine.Move"/>
		public bool Move(SessionData data, ProgramSlot source, ProgramSlot destination, MediumConnectionSession mediumConnection, out ReprescriptionCases represcriptionCases)
		{
			represcriptionCases = null;
			if (data is null)
			{
				return false;
			}

			SessionData sessionDataBefore = data.Copy();

			// A refused move is logged and returns false before any change.
			if (!programManagement.CanMove(source, destination, data))
			{
				this.Log().LogWarn("Can't move programs", data.SessionId);
				return false;
			}

			ProgramSlot prevActiveSlot = programManagement.GetActiveProgram(data);
			programManagement.Move(source, destination, data);
			sessionDataAccessor.MoveAdjust(data, source, destination);
			trimmerAccessor.TakeLabelsFromSessionData(data);
			// With swapping false, programs between source and destination shift by one, and the
			// active program is renumbered to stay on the same program.
			ChangeActiveProgram(source, destination, data, false);

			// As in Swap, only a move involving P1 can change P1's rationale and trigger
			// represcription of non-general programs.
			if (source == ProgramSlot.P1 || destination == ProgramSlot.P1)
			{
				Sideable<bool> rationalesAreDifferent = ProgramManagement.ProgramSlotRationalesAreDifferent(source, destination, data);
				if (rationalesAreDifferent.Left || rationalesAreDifferent.Right)
				{
					ProgramManagement.SynchronizeRationalesInNonGeneralPrograms(data);
					represcriptionCases = GetRationaleChangedReprescriptionCasesLinkedToP1(data, rationalesAreDifferent);
				}
			}

			ProgramSlot activeSlot = programManagement.GetActiveProgram(data);
			// Instrument activation and the connected-only delay happen only if the active slot
			// changed.
			if (prevActiveSlot != activeSlot)
			{
				halAccessor.ActivateProgramSlot(data, activeSlot);
				if (sessionDataAccessor.HasConnection(mediumConnection))
				{
					SoundArtifactMitigate(activeSlot);
				}
			}

			UpdateProdRegs(sessionDataBefore, data);

			return true;
		}

		///<inheritdoc/>
		public void SetActiveProgram(SessionData data, ProgramSlot slotId, bool persistToInstruments = true)
		{
			if (data is null)
			{
				return;
			}

			SessionData sessionDataBefore = data.Copy();

			// A refused change is logged and returns without running rules.
			if (!programManagement.SetActiveProgram(slotId, data))
			{
				this.Log().LogWarn("We could not set active program", data.SessionId);
				return;
			}

			// With persistToInstruments false only the session is updated; the slot is not
			// activated on the instrument.
			if (persistToInstruments)
			{
				halAccessor.ActivateProgramSlot(data, slotId);
			}

			// Switching the active program does not change the program set, so only the trimmer
			// rules run.
			EnforceRules(sessionDataBefore, data);
		}

		///<inheritdoc/>
		public ProgramSlot GetActiveProgram(SessionData data)
		{
			if (data is null)
			{
				// None stands in for a null session.
				return ProgramSlot.None;
			}

			return programManagement.GetActiveProgram(data);
		}

		///<inheritdoc/>
		public Sideable<InstrumentPrograms> GetCurrentConfiguration(SessionData data)
		{
			// Both sides start as empty program lists with zero slots, so a null session or a
			// missing side still yields a full left and right pair.
			Sideable<InstrumentPrograms> configuration = new Sideable<InstrumentPrograms>
			{
				Left = new InstrumentPrograms { MaxSlotCount = 0, Programs = Array.Empty<SlotConfiguration>() },
				Right = new InstrumentPrograms { MaxSlotCount = 0, Programs = Array.Empty<SlotConfiguration>() }
			};

			if (data?.InstrumentSelection is null)
			{
				return configuration;
			}

			foreach (StrictSide side in data.InstrumentSelection.StrictSides())
			{
				// Each present side replaces its empty default with the programs read from the
				// session.
				InstrumentPrograms programs = sessionInterpreter.GetInstrumentUserPrograms(data, side);

				configuration.Assign(side, programs);
			}

			return configuration;
		}

		///<inheritdoc/>
		public ProgramConfig[] GetAvailablePrograms(SessionData data)
		{
			// A null session or missing instrument selection gives an empty array rather than
			// null.
			if (data?.InstrumentSelection is null)
			{
				return Array.Empty<ProgramConfig>();
			}

			return sessionInterpreter.GetAvailableConfigurations(data).ToArray();
		}

		/// <inheritdoc cref="IProgramEngine.GetProgramLinking"/>
		public bool GetProgramLinking(SessionData data)
		{
			if (data is null)
			{
				return false;
			}

			return data.FittingControlState.AreProgramsLinked;
		}

		///<inheritdoc/>
		public void SetProgramLinking(SessionData data, bool enable)
		{
			if (data is null)
			{
				return;
			}

			SessionData sessionDataBefore = data.Copy();
			// Linking is a plain flag on the fitting control state, followed by a trimmer rule
			// pass.
			data.FittingControlState.AreProgramsLinked = enable;

			EnforceRules(sessionDataBefore, data);
		}

		///<inheritdoc/>
		public bool SetDefaultLabel(SessionData data, string label)
		{
			if (data is null)
			{
				return false;
			}

			SessionData sessionDataBefore = data.Copy();
			bool setLabel = false;
			var hIProdRegs = data.HISystemConfiguration.HIProdRegs;
			foreach (var side in hIProdRegs.StrictSides())
			{
				// Single throws unless each side has exactly one ProgramLabels unit with exactly
				// one LabelDefault value.
				StringProdRegs sg = hIProdRegs.Value(side).GeneralUnits.Single(u => u.Name == "ProgramLabels").StringValue.Single(u => u.Name == "LabelDefault");
				// Only a differing value counts as a change, so setting the label already present
				// returns false.
				if (sg.Value != label)
				{
					sg.Value = label;
					setLabel = true;
				}
			}

			EnforceRules(sessionDataBefore, data);

			return setLabel;
		}

		///<inheritdoc/>
		public bool SetSlotDescriptions(SessionData data, params SlotDescription[] slotDescriptions)
		{
			if (data is null)
			{
				return false;
			}

			SessionData sessionDataBefore = data.Copy();
			bool setComment = false;
			bool setAdditionalExplanationForClient = false;
			// Each description is written into the setup on every present side and its label into
			// the registers; the result is true if any setup field or label changed.
			foreach (var slotDescription in slotDescriptions)
			{
				foreach (StrictSide side in data.InstrumentSelection.StrictSides())
				{
					// ModifyProgramSetup reports a change to any of comment, explanation, label or
					// default flag, not only the explanation.
					setAdditionalExplanationForClient |= ModifyProgramSetup(data, side, slotDescription);
				}

				setComment |= trimmerAccessor.SetProgramLabel(data, slotDescription.SlotId, slotDescription.Label);
			}

			EnforceRules(sessionDataBefore, data);

			return setComment || setAdditionalExplanationForClient;
		}

		///<inheritdoc/>
		public void ClearProgramLabelsFromProdRegs(SessionData data, ProgramId[] currentPrograms)
		{
			// Written over labels of slots no longer present.
			string programLabel = "";
			// The standard slots P1 to P4 missing from currentPrograms are cleared; for example
			// currentPrograms P1 and P2 clears P3 and P4.
			var programsToClear = new[] {
					ProgramId.P1, ProgramId.P2, ProgramId.P3, ProgramId.P4
				}.Except(currentPrograms);

			if (programsToClear.Any())
			{
				foreach (ProgramId removedProgram in programsToClear)
				{
					foreach (var side in data.InstrumentSelection.StrictSides())
					{
						// The first side with a non-empty label triggers one SetProgramLabel call
						// for that program, and the remaining sides are skipped.
						if (!string.IsNullOrEmpty(trimmerAccessor.GetProgramLabelFromProdRegs(data, side, removedProgram)))
						{
							trimmerAccessor.SetProgramLabel(data, removedProgram.ToProgramSlot(), programLabel);
							break;
						}
					}
				}
			}

			// Slot assignment is refreshed on each side whether or not anything was cleared.
			foreach (var side in data.InstrumentSelection.StrictSides())
			{
				trimmerAccessor.UpdateProgramSlotAssignmentGlobal(data, side);
			}
		}

		/// <summary>
		/// Copies comment, explanation, label and default-label flag from the description onto the
		/// side's setup whose program id matches the slot, returning true if any field differed.
		/// Single requires exactly one such setup on the side.
		/// </summary>
		private bool ModifyProgramSetup(SessionData data, StrictSide side, SlotDescription slotDescription)
		{
			bool changed = false;
			var programSetup = data.InstrumentSelection.Value(side).Programs.ProgramSetups.Single(item => item.ProgramId == slotDescription.SlotId.ToProgramId());

			if (programSetup.ProgramComment != slotDescription.Comment)
			{
				programSetup.ProgramComment = slotDescription.Comment;
				changed = true;
			}

			if (programSetup.ProgramAdditionalExplanationForClient != slotDescription.AdditionalExplanationForClient)
			{
				programSetup.ProgramAdditionalExplanationForClient = slotDescription.AdditionalExplanationForClient;
				changed = true;
			}

			if (programSetup.ProgramLabel != slotDescription.Label)
			{
				programSetup.ProgramLabel = slotDescription.Label;
				changed = true;
			}

			if (programSetup.IsProgramLabelDefault != slotDescription.IsLabelDefault)
			{
				programSetup.IsProgramLabelDefault = slotDescription.IsLabelDefault;
				changed = true;
			}

			return changed;
		}

		///<inheritdoc/>
		public SlotDescription[] GetSlotDescriptions(SessionData data, bool standardProgramsOnly = false)
		{
			var list = new List<SlotDescription>();

			if (data is null)
			{
				return list.ToArray();
			}

			// Indexes run up to CountAllPrograms; setups are read from the first present side, and
			// the same index on the other side is assumed to hold the same program.
			int maxProgramPerSide = sessionInterpreter.CountAllPrograms(data);
			for (int i = 0; i < maxProgramPerSide; i++)
			{
				var side = data.InstrumentSelection.StrictSides().First();
				var instrumentSelectioData = data.InstrumentSelection.Value(side);
				// A missing first side ends the loop with whatever was collected so far.
				if (instrumentSelectioData is null)
				{
					break;
				}

				var programId = instrumentSelectioData.Programs.ProgramSetups[i].ProgramId;

				// With standardProgramsOnly only standard programs are described; otherwise PT5
				// and PT6 are included too, and other programs are always skipped.
				if (standardProgramsOnly && !programId.IsStandardProgram())
				{
					continue;
				}

				if (programId.IsStandardProgram() || programId == ProgramId.PT5 || programId == ProgramId.PT6)
				{
					string comment = instrumentSelectioData.Programs.ProgramSetups[i].ProgramComment;
					string additionalExplanationForClient = instrumentSelectioData.Programs.ProgramSetups[i].ProgramAdditionalExplanationForClient;
					string label = instrumentSelectioData.Programs.ProgramSetups[i].ProgramLabel;
					bool isLabelDefault = instrumentSelectioData.Programs.ProgramSetups[i].IsProgramLabelDefault;

					// With two sides, any difference in the four fields at this index yields null
					// texts and a false default flag for the slot, and a warning carrying the left
					// instrument key is logged.
					if (data.InstrumentSelection.HasBoth())
					{
						var otherSide = data.InstrumentSelection.Value(side.Flip());
						string otherSideComment = otherSide.Programs.ProgramSetups[i].ProgramComment;
						string otherSideAdditionalExplanationForClient = otherSide.Programs.ProgramSetups[i].ProgramAdditionalExplanationForClient;
						string otherSideLabel = otherSide.Programs.ProgramSetups[i].ProgramLabel;
						bool otherSideIsLabelDefault = otherSide.Programs.ProgramSetups[i].IsProgramLabelDefault;

						if (comment != otherSideComment || additionalExplanationForClient != otherSideAdditionalExplanationForClient || label != otherSideLabel || isLabelDefault != otherSideIsLabelDefault)
						{
							comment = null;
							additionalExplanationForClient = null;
							label = null;
							isLabelDefault = false;

							this.Log().LogWarn("Inconsistency in program labels and comments for program: " + programId.ToString(), data.SessionId,
								data.InstrumentSelection.Value(StrictSide.Left).InstrumentKey);
						}
					}

					SlotDescription description = new SlotDescription
					{
						Comment = comment,
						AdditionalExplanationForClient = additionalExplanationForClient,
						Label = label,
						IsLabelDefault = isLabelDefault,
						SlotId = programId.ToProgramSlot()
					};

					list.Add(description);
				}
			}

			return list.ToArray();
		}

		/// <summary>  Return the label mismatched slots for the given sides.  </summary>
		/// <param name="data">Session data.</param>
		/// <param name="standardProgramsOnly">Programs to include in the search.</param>
		public Sideable<SlotDescription[]> GetProgramLabelMismatch(SessionData data, bool standardProgramsOnly)
		{
			// Labels here come from the registers through trimmerAccessor, not from the setups.
			var allDescription = new Sideable<SlotDescription[]>();

			allDescription.Assign(StrictSide.Left, GetSlotDescriptionsFromProdRegs(data, StrictSide.Left, standardProgramsOnly));
			allDescription.Assign(StrictSide.Right, GetSlotDescriptionsFromProdRegs(data, StrictSide.Right, standardProgramsOnly));

			// A result lacking either side is reported as no mismatch.
			if (!allDescription.HasBoth())
			{
				return new Sideable<SlotDescription[]>();
			}

			List<ProgramSlot> mismatch = new List<ProgramSlot>();
			// Slots are matched by id; a slot present only on the left is never a mismatch. For
			// example, P2 labelled A on the left and B on the right marks P2.
			foreach (var leftDescription in allDescription.Left)
			{
				var rightDescription = allDescription.Right.FirstOrDefault(d => d.SlotId == leftDescription.SlotId);

				if (rightDescription != null && rightDescription.Label != leftDescription.Label)
				{
					mismatch.Add(leftDescription.SlotId);
				}
			}

			if (!mismatch.Any())
			{
				return new Sideable<SlotDescription[]>();
			}

			// Both sides are narrowed to the mismatched slots so the caller sees each side's label
			// for them.
			return new Sideable<SlotDescription[]>
			{
				Left = allDescription.Left.Where(p => mismatch.Contains(p.SlotId)).ToArray(),
				Right = allDescription.Right.Where(p => mismatch.Contains(p.SlotId)).ToArray()
			};
		}

		/// <summary>
		/// Ensure program labels are applied on both sides.
		/// </summary>
		/// <param name="data">Session data.</param>
		/// <param name="sourceSide">Request is coming from.</param>
		/// <param name="standardProgramsOnly">Programs to include in the search.</param>
		public void AlignProgramLabels(SessionData data, StrictSide sourceSide, bool standardProgramsOnly)
		{
			Sideable<SlotDescription[]> mismatch = GetProgramLabelMismatch(data, standardProgramsOnly);

			// The source side's descriptions, with labels read from its registers, are written to
			// every present side through SetSlotDescriptions.
			if (mismatch.HasBoth())
			{
				SetSlotDescriptions(data, mismatch.Value(sourceSide));
			}
		}

		/// <summary>
		/// Builds descriptions for one side from its setups, except the label, which is read from
		/// the registers; an empty selection gives an empty array.
		/// </summary>
		private SlotDescription[] GetSlotDescriptionsFromProdRegs(SessionData data, StrictSide side, bool standardProgramsOnly)
		{
			var list = new List<SlotDescription>();

			if (data?.InstrumentSelection is null || !data.InstrumentSelection.StrictSides().Any())
			{
				return list.ToArray();
			}

			foreach (ProgramSetup programSetup in GetPrograms(data, side, standardProgramsOnly))
			{
				SlotDescription description = new SlotDescription
				{
					Comment = programSetup.ProgramComment,
					AdditionalExplanationForClient = programSetup.ProgramAdditionalExplanationForClient,
					Label = trimmerAccessor.GetProgramLabelFromProdRegs(data, side, programSetup.ProgramId),
					IsLabelDefault = programSetup.IsProgramLabelDefault,
					SlotId = programSetup.ProgramId.ToProgramSlot()
				};

				list.Add(description);
			}

			return list.ToArray();
		}

		/// <summary>
		/// Returns one side's setups filtered like GetSlotDescriptions: standard programs, plus PT5
		/// and PT6 unless standardProgramsOnly is set.
		/// </summary>
		private ProgramSetup[] GetPrograms(SessionData data, StrictSide side, bool standardProgramsOnly)
		{
			var list = new List<ProgramSetup>();

			if (data?.InstrumentSelection is null || !data.InstrumentSelection.HasSide(side))
			{
				return list.ToArray();
			}

			foreach (ProgramSetup programSetup in data.InstrumentSelection.Value(side).Programs.ProgramSetups)
			{
				var programId = programSetup.ProgramId;

				if (standardProgramsOnly && !programId.IsStandardProgram())
				{
					continue;
				}

				if (programId.IsStandardProgram() || programId == ProgramId.PT5 || programId == ProgramId.PT6)
				{
					list.Add(programSetup);
				}
			}

			return list.ToArray();
		}

		/// <summary>
		/// Check if add is possible on the given side.
		/// </summary>
		/// <param name="data">Session data.</param>
		/// <param name="side">The side which is required to be checked</param>
		/// <returns>True if further program can be added.</returns>
		public bool CanAdd(SessionData data, StrictSide side)
		{
			if (data is null)
			{
				return false;
			}

			return programManagement.CanAdd(side, data);
		}

		///<inheritdoc/>
		public int GetMaxNumberOfSlots(SessionData data, StrictSide side)
		{
			// There is no null check here; the session goes straight to programManagement.
			return programManagement.GetMaxNumberOfSlots(side, data);
		}

		///<inheritdoc/>
		public bool CanEdit(SessionData data, Sideable<SlotConfiguration> configuration, ProgramSlot slotId)
		{
			if (data is null)
			{
				return false;
			}

			// Every side in the configuration must be editable; a configuration with no sides
			// gives true.
			bool ret = true;
			foreach (StrictSide side in configuration.StrictSides())
			{
				ret &= programManagement.CanEdit(configuration.Value(side), side, slotId, data);
			}

			return ret;
		}

		///<inheritdoc/>
		public bool CanCopy(SessionData data, ProgramSlot source, ProgramSlot destination)
		{
			if (data is null)
			{
				return false;
			}

			return programManagement.CanCopy(source, destination, data);
		}

		/// <inheritdoc cref="IProgramEngine.CanCopyProgramsAssignment"/>
		public bool CanCopyProgramsAssignment(SessionData data, StrictSide source, StrictSide destination)
		{
			if (data is null)
			{
				return false;
			}

			return programManagement.CanCopyProgramsAssignment(source, destination, data);
		}

		/// <inheritdoc cref="IProgramEngine.CanDelete"/>
		public bool CanDelete(SessionData data, ProgramSlot slotId)
		{
			if (data is null)
			{
				return false;
			}

			return programManagement.CanDelete(slotId, data);
		}

		///<inheritdoc cref="IProgramEngine.CanSwap"/>
		public bool CanSwap(SessionData data, ProgramSlot source, ProgramSlot destination)
		{
			if (data is null)
			{
				return false;
			}

			return programManagement.CanSwap(source, destination, data);
		}

		/// <inheritdoc cref="IProgramEngine.CanMove"/>
		public bool CanMove(SessionData data, ProgramSlot source, ProgramSlot destination)
		{
			if (data is null)
			{
				return false;
			}

			return programManagement.CanMove(source, destination, data);
		}

		/// <inheritdoc cref="IProgramEngine.SetRationaleBasedOnClientsProfile"/>
		public Sideable<ProgramSlot[]> SetRationaleBasedOnClientsProfile(SessionData data)
		{
			if (data is null)
			{
				return null;
			}

			var changed = new Sideable<ProgramSlot[]>();

			// Every setup on every side, not only standard programs, takes the client's fitting
			// rationale; the result lists per side the slots that were set.
			string correctRationaleName = data.ClientData.ClinicalPatient.FittingRationaleId;
			foreach (var side in data.InstrumentSelection.StrictSides())
			{
				var slotList = new List<ProgramSlot>();
				foreach (ProgramSetup current in data.InstrumentSelection.Value(side).Programs.ProgramSetups)
				{
					current.RationaleName = correctRationaleName;
					// The rationale is set before the conversion, so a setup without a matching
					// slot is still changed but left out of the result.
					try
					{
						slotList.Add(current.ProgramId.ToProgramSlot());
					}
					catch (ArgumentOutOfRangeException)
					{
						// it is possible from the ProgramId to convert it to a non existing ProgramSlot
						continue;
					}
				}
				changed.Assign(side, slotList.ToArray());
			}
			return changed;
		}

		///<inheritdoc/>
		public string[] GetProgramTemplatesBasedOnTarget(SessionData data, SlotConfiguration[] slotConfiguration)
		{
			// Uses the instrument key of the first instrument present; with none, nothing is
			// reported as based on target.
			var hipcConfiguration = data.InstrumentSelection.AsEnumerable().FirstOrDefault()?.InstrumentKey;
			if (hipcConfiguration is null)
			{
				return Array.Empty<string>();
			}
			List<string> result = new List<string>();
			foreach (var configuration in slotConfiguration)
			{
				// Templates that cannot be based on P1 are reported with the PTM.Template. prefix
				// removed and duplicates dropped; for example PTM.Template.X becomes X.
				if (!sessionInterpreter.CanBeBasedOnP1(hipcConfiguration, configuration.ProgramValue.Name))
				{
					result.Add(configuration.ProgramValue.Name.Replace("PTM.Template.", ""));
				}
			}

			return result.Distinct().ToArray();
		}

		/// <summary>
		/// Shared tail of structural operations: synchronises tinnitus state in each side's
		/// registers, applies shadow-program rules, then the trimmer rules against the snapshot.
		/// </summary>
		private void UpdateProdRegs(SessionData originalData, SessionData data)
		{
			var systemProdRegs = data.HISystemConfiguration;
			if (systemProdRegs != null)
			{
				foreach (var hiProdRegs in systemProdRegs.HIProdRegs.AsEnumerable())
				{
					programInfoHandler.SynchronizeTinnitusState(hiProdRegs);
				}
			}

			this.EnforceShadowProgramsRules(data);
			this.EnforceRules(originalData, data);
		}

		/// <summary>
		/// The lighter tail for operations that leave the program set unchanged: trimmer rules
		/// only, with no tinnitus sync or shadow rules.
		/// </summary>
		private void EnforceRules(SessionData originalData, SessionData data)
		{
			this.EnforceTrimmerRules(originalData, data);
		}

		private bool AddExecute(Sideable<SlotConfiguration> configuration, SessionData data)
		{
			// An empty request is refused with the same warning as a full instrument.
			if (!configuration.AsEnumerable().Any())
			{
				this.Log().LogWarn("Can't add more programs", data.SessionId);
				return false;
			}

			// Refused only when no side can take another program; if one side can, the add
			// proceeds.
			if (configuration.StrictSides().All(side => !programManagement.CanAdd(side, data)))
			{
				this.Log().LogWarn("Can't add more programs", data.SessionId);
				return false;
			}

			// A request made only of shadow programs is refused; at least one side must carry a
			// real program.
			if (configuration.AsEnumerable().All(config => config.ProgramValue.IsShadow || config.ProgramValue.Name == "PTM.Template.ShadowCalculated"))
			{
				this.Log().LogWarn("Can't add shadow program on all sides", data.SessionId);
				return false;
			}

			if (sessionInterpreter.NotCompatibleWithHI(configuration, data))
			{
				this.Log().LogWarn("Program incompatible with HI", data.SessionId);
				return false;
			}

			// Only after all checks pass is the program added.
			programManagement.Add(configuration, data);

			return true;
		}

		private bool EditExecute(Sideable<SlotConfiguration> configuration, ProgramSlot slotId, SessionData data)
		{
			// A configuration with no side set is refused without logging.
			if (configuration.All(x => x is null))
			{
				return false;
			}

			foreach (StrictSide side in configuration.StrictSides())
			{
				// Sides without a configuration are skipped; any other side that cannot be edited
				// refuses the whole edit.
				if (!(configuration.Value(side) is null) && !programManagement.CanEdit(configuration.Value(side), side, slotId, data))
				{
					this.Log().LogWarn("Can't edit provided slot with/and provided configuration", data.SessionId);
					return false;
				}
			}

			if (sessionInterpreter.NotCompatibleWithHI(configuration, data))
			{
				this.Log().LogWarn("Program incompatible with HI", data.SessionId);
				return false;
			}

			programManagement.Edit(configuration, slotId, data);

			return true;
		}

		/// <summary>
		/// Puts the requested template onto the copied configuration. If any requested side has a
		/// shadowable template, a fresh configuration is built instead. Otherwise each requested
		/// side writes its template to both sides of the copy, so with two requested sides the side
		/// handled last ends up on both.
		/// </summary>
		private static Sideable<SlotConfiguration> UseConfigurationProgramValue(Sideable<SlotConfiguration> configuration, Sideable<SlotConfiguration> configurationToCopy)
		{
			foreach (StrictSide side in configuration.StrictSides())
			{
				if (ProgramManagerConstants.ShadowablePrograms.Contains(configuration.Value(side).ProgramValue.Name))
				{
					return ConfigurationForShadowablePrograms(configuration, configurationToCopy);
				}

				if (side.Equals(StrictSide.Right))
				{
					configurationToCopy.Right.ProgramValue = configuration.Right.ProgramValue;

					if (configurationToCopy.Left != null)
					{
						configurationToCopy.Left.ProgramValue = configuration.Right.ProgramValue;
					}
				}

				if (side.Equals(StrictSide.Left))
				{
					configurationToCopy.Left.ProgramValue = configuration.Left.ProgramValue;

					if (configurationToCopy.Right != null)
					{
						configurationToCopy.Right.ProgramValue = configuration.Left.ProgramValue;
					}
				}
			}
			return configurationToCopy;
		}

		/// <summary>
		/// Builds new slot configurations, one for each side present in the copy. A side missing
		/// from the request becomes a calculated shadow program; a requested general template keeps
		/// the requested rationale and is marked not shadow; a requested non-general template gets
		/// no rationale.
		/// </summary>
		private static Sideable<SlotConfiguration> ConfigurationForShadowablePrograms(Sideable<SlotConfiguration> configuration, Sideable<SlotConfiguration> configurationToCopy)
		{
			Sideable<SlotConfiguration> finalConfigurationToCopy = new Sideable<SlotConfiguration>
			{
				Left = configurationToCopy.Left != null ? new SlotConfiguration() : null,
				Right = configurationToCopy.Right != null ? new SlotConfiguration() : null
			};

			foreach (StrictSide side in configurationToCopy.StrictSides())
			{
				var slotConfiguration = finalConfigurationToCopy.Value(side);

				slotConfiguration.ProgramValue = new ProgramTemplate();
				slotConfiguration.RationaleValue = configuration.Value(side)?.RationaleValue;

				if (configuration.Value(side) == null)
				{
					slotConfiguration.ProgramValue.Name = "PTM.Template.ShadowCalculated";
					slotConfiguration.ProgramValue.IsShadow = true;
				}
				else
				{
					slotConfiguration.ProgramValue.Name = configuration.Value(side).ProgramValue.Name;

					if (!ProgramManagementToolBox.IsProgramTemplateGeneral(slotConfiguration.ProgramValue.Name))
					{
						slotConfiguration.RationaleValue = null;
					}
					else
					{
						slotConfiguration.ProgramValue.IsShadow = false;
					}
				}
			}

			return finalConfigurationToCopy;
		}

		private ProgramSlot NewProgramSlot(SessionData data)
		{
			// Called after the add, so the count already includes the new program.
			return ProgramManagementToolBox.ProgramNumberToSlot(sessionInterpreter.CountUserPrograms(data));
		}

		/// <summary>
		/// Keeps the active program on the same program after a swap or move; it reads the active
		/// slot after programManagement has already moved the setups.
		/// </summary>
		private void ChangeActiveProgram(ProgramSlot source, ProgramSlot destination, SessionData data, bool swapping)
		{
			ProgramSlot currentActiveProgram = programManagement.GetActiveProgram(data);

			int currentActiveProgramNumber = ProgramManagementToolBox.SlotToProgramNumber(currentActiveProgram);
			int sourceNumber = ProgramManagementToolBox.SlotToProgramNumber(source);
			int destNumber = ProgramManagementToolBox.SlotToProgramNumber(destination);

			if (currentActiveProgram == source)
			{
				programManagement.SetActiveProgram(destination, data);
			}
			else if (swapping && currentActiveProgram == destination)
			{
				programManagement.SetActiveProgram(source, data);
			}
			else if (!swapping)
			{
				// For a move, an active program lying between source and destination shifts by
				// one. For example, with source number 1, active 2 and destination 3 the active
				// number becomes 1; with source 3, active 2 and destination 1 it becomes 3.
				if ((destNumber <= currentActiveProgramNumber && currentActiveProgramNumber <= sourceNumber) ||
					(sourceNumber <= currentActiveProgramNumber && currentActiveProgramNumber <= destNumber))
				{
					int newActiveProgramNumber = sourceNumber <= destNumber ? currentActiveProgramNumber - 1 : currentActiveProgramNumber + 1;

					programManagement.SetActiveProgram(ProgramManagementToolBox.ProgramNumberToSlot(newActiveProgramNumber), data);
				}
			}
		}

		/// <summary>
		/// Deleting a slot before the active one lowers the active number by one, for example
		/// deleting number 1 while 3 is active makes 2 active; this writes the fitting control
		/// state directly rather than through programManagement.
		/// </summary>
		private void ChangeActiveProgramAfterDelete(ProgramSlot prevActiveSlot, ProgramSlot deletedSlot, SessionData data)
		{
			int prevActiveSlotNumber = ProgramManagementToolBox.SlotToProgramNumber(prevActiveSlot);

			if (ProgramManagementToolBox.SlotToProgramNumber(deletedSlot) < prevActiveSlotNumber)
			{
				ProgramSlot activeSlot = ProgramManagementToolBox.ProgramNumberToSlot(prevActiveSlotNumber - 1);
				ProgramId activeProgramId = activeSlot.ToProgramId();

				data.FittingControlState.ActiveProgram = activeProgramId;
			}

			// When the deleted slot was the active one, P2 becomes active, or P1 if P2 no longer
			// exists. This runs after the renumbering above, so it overrides that result.
			if (deletedSlot == prevActiveSlot)
			{
				programManagement.SetActiveProgram(sessionInterpreter.CountUserPrograms(data) >= 2 ? ProgramSlot.P2 : ProgramSlot.P1, data);
			}
		}

		/// <summary>
		/// Sets LCVolume to "Disable", if Tinnitus is On in all programs.
		/// Otherwise, if Tinnitus is On in any program and LCVolume is "Enable" on the source side,
		/// sets LCVolume to "Enable" on the other side when the instrument has any local control.
		/// Must be called after "Tinnitus Sound State" has been set
		/// </summary>
		private void ValidateLocalControls(SessionData data, StrictSide source)
		{
			if (IsTinnitusOnInAllPrograms(data, source))
			{
				// Volume control is disabled on every side whose registers have the LocalControl
				// unit and value, not only the source side.
				foreach (var hiProdRegs in data.HISystemConfiguration.HIProdRegs.AsEnumerable())
				{
					var lcProdReg = hiProdRegs.GeneralUnits.FirstOrDefault(u => u.Name == "LocalControl");
					var lcVolumeProdReg = lcProdReg?.StringValue.FirstOrDefault(p => p.Name == "LocalVolumeControlEnable");

					if (lcVolumeProdReg != null)
					{
						lcVolumeProdReg.Value = "Disable";
					}
				}
			}
			else if (IsTinnitusOnInAnyProgram(data, data.HISystemConfiguration.HIProdRegs.StrictSides().First()))
			{
				// The any-program check uses the first side in the registers rather than the
				// source side; here First requires the LocalVolumeControlEnable value to exist on
				// the source side.
				var lcVolume = data.HISystemConfiguration.HIProdRegs.Value(source).GeneralUnits.FirstOrDefault(u => u.Name == "LocalControl")
					.StringValue.First(u => u.Name == "LocalVolumeControlEnable");

				if (lcVolume.Value == "Enable")
				{
					var otherSide = source.Flip();
					var otherSideLcVolume = data.HISystemConfiguration.HIProdRegs.Value(otherSide).GeneralUnits.FirstOrDefault(u => u.Name == "LocalControl")
						.StringValue.First(u => u.Name == "LocalVolumeControlEnable");

					// The other side is enabled only if it is disabled and the source instrument
					// has some local control.
					if (otherSideLcVolume.Value == "Disable" && Helper.HasAnyLocalControl(data.InstrumentSelection.Value(source).InstrumentKey))
					{
						otherSideLcVolume.Value = "Enable";
					}
				}
			}

			// The general validation runs unconditionally after the tinnitus-based adjustments.
			localControlValidation.Validate(data);
		}

		/// <summary>
		/// Checks P1 to P4 on one side; only an explicit Off counts against, so a program lacking
		/// the TinnitusSound unit or its value counts as on, and a side with no such programs
		/// returns true.
		/// </summary>
		private static bool IsTinnitusOnInAllPrograms(SessionData sessionData, StrictSide side)
		{
			var programs = new[] { ProgramId.P1, ProgramId.P2, ProgramId.P3, ProgramId.P4 };
			var ttsUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits.Where(pp => programs.Contains(pp.ProgramId));
			foreach (var pp in ttsUnit)
			{
				var ttsUnits = pp.ProgramUnits.FirstOrDefault(pu => pu.Name == "TinnitusSound");
				var ttsUnit1 = ttsUnits?.StringValue.FirstOrDefault(sv => sv.Name == "SignalGeneratorOn");
				if (ttsUnit1?.Value == "Off")
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Needs an explicit On in one of P1 to P4; missing units or values count as off, so a side
		/// without them returns false.
		/// </summary>
		private static bool IsTinnitusOnInAnyProgram(SessionData sessionData, StrictSide side)
		{
			var programs = new[] { ProgramId.P1, ProgramId.P2, ProgramId.P3, ProgramId.P4 };
			var ttsUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits.Where(pp => programs.Contains(pp.ProgramId));
			foreach (var pp in ttsUnit)
			{
				var ttsUnits = pp.ProgramUnits.FirstOrDefault(pu => pu.Name == "TinnitusSound");
				var ttsUnit1 = ttsUnits?.StringValue.FirstOrDefault(sv => sv.Name == "SignalGeneratorOn");
				if (ttsUnit1?.Value == "On")
				{
					return true;
				}
			}
			return false;
		}

		private void SoundArtifactMitigate(ProgramSlot newActiveProgram)
		{
			// Delay is 300 plus 300 times the slot's enum value, clamped to 400 to 1600 ms; value
			// 1 gives 600 ms, value 0 gives 300 raised to 400, value 5 gives 1800 cut to 1600.
			Thread.Sleep(Math.Min(1600, Math.Max(400, 300 + (int)newActiveProgram * 300)));
		}

		private void HandleCrosSourceMixing(SessionData data, ProgramSlot programSlot)
		{
			// Only the first side of the registers is passed on.
			var side = data.HISystemConfiguration.HIProdRegs.StrictSides().First();
			crosEngine.SetCrosSourceMixingInitial(data, side, programSlot);
		}

		/// <summary>
		/// Prepare a <see cref="ReprescriptionCases"/> object if rationale changed.
		/// </summary>
		/// <param name="data">The session data.</param>
		/// <param name="slotId"><see cref="ProgramSlot"/> which was edited.</param>
		/// <param name="suggestReprescription">It has to be provided whether or not the represcription logic should apply.</param>
		/// <returns>A represcription cases object.</returns>
		private static ReprescriptionCases GetRationaleChangedReprescriptionCases(SessionData data, ProgramSlot slotId, Sideable<bool> suggestReprescription)
		{
			// One case collects slots for each flagged side. Editing P1 also adds that side's
			// non-general programs and changes the cause to P1RationaleChanged; the cause is
			// shared, so it applies to every side in the case.
			var represcriptionCase = new ReprescriptionCase(ReprescriptionCause.RationaleChanged, new Sideable<ProgramSlot[]>());

			foreach (var side in data.InstrumentSelection.StrictSides())
			{
				if (suggestReprescription.Value(side))
				{
					var programsList = new List<ProgramSlot> { slotId };
					if (slotId == ProgramSlot.P1)
					{
						var nonGeneralProgramSlots = ProgramManagementToolBox.GetNonGeneralPrograms(data.InstrumentSelection.Value(side).Programs.ProgramSetups);
						if (nonGeneralProgramSlots != null && nonGeneralProgramSlots.Any())
						{
							programsList.AddRange(nonGeneralProgramSlots);
						}

						represcriptionCase.Cause = ReprescriptionCause.P1RationaleChanged;
					}

					represcriptionCase.Programs.Assign(side, programsList.ToArray());
				}
			}

			return new ReprescriptionCases { Represcriptions = new[] { represcriptionCase } };
		}

		/// <summary>
		/// Prepare a <see cref="ReprescriptionCases"/> object if rationale changed.
		/// </summary>
		/// <param name="data">The session data.</param>
		/// <param name="suggestReprescription">It has to be provided whether or not the represcription logic should apply.</param>
		/// <returns>A represcription cases object or null if no side has non-general programs to represcribe.</returns>
		private static ReprescriptionCases GetRationaleChangedReprescriptionCasesLinkedToP1(SessionData data, Sideable<bool> suggestReprescription)
		{
			var represcriptionCase = new ReprescriptionCase(ReprescriptionCause.P1RationaleChanged, new Sideable<ProgramSlot[]>());

			foreach (var side in data.InstrumentSelection.StrictSides())
			{
				// Flagged sides without non-general programs are left unassigned in the case.
				if (suggestReprescription.Value(side))
				{
					var nonGeneralProgramSlots = ProgramManagementToolBox.GetNonGeneralPrograms(data.InstrumentSelection.Value(side).Programs.ProgramSetups);
					if (nonGeneralProgramSlots != null && nonGeneralProgramSlots.Any())
					{
						represcriptionCase.Programs.Assign(side, nonGeneralProgramSlots.ToArray());
					}
				}
			}

			if (represcriptionCase.Programs.StrictSides().Any())
			{
				return new ReprescriptionCases { Represcriptions = new[] { represcriptionCase } };
			}

			return null;
		}

		/// <summary>
		/// True if any requested side has a general template whose rationale name differs from the
		/// base program's on that side; Add uses it to decide on copying from the base and Edit to
		/// decide on the gain transfer.
		/// </summary>
		private static bool ProgramTemplateGeneralWithDifferentFittingRationaleThanInBaseProgram(Sideable<SlotConfiguration> configuration, SessionData data, ProgramSlot baseProgram)
		{
			foreach (StrictSide side in configuration.StrictSides())
			{
				if(configuration.Value(side) != null && ProgramManagementToolBox.IsProgramTemplateGeneral(configuration.Value(side).ProgramValue.Name) &&
					!configuration.Value(side).RationaleValue.Name.Equals(ProgramManagementToolBox.GetUserProgram(data.InstrumentSelection.Value(side).Programs.ProgramSetups, baseProgram).RationaleName))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Counts standard programs on the first present side only.
		/// </summary>
		private static int GetUserProgramCount(SessionData data)
		{
			var firstSide = data.InstrumentSelection.StrictSides().First();
			return data.InstrumentSelection.Value(firstSide).Programs.ProgramSetups
				.Count(item => item.ProgramId.IsStandardProgram());
		}

		/// <summary>
		/// True if any requested template cannot be based on P1. Without a base program it is also
		/// true when a side has no rationale name and its template is not PTM.Template.PhoneMic;
		/// with a base, only the first check applies.
		/// </summary>
		private bool IsBasedOnTarget(SessionData data, Sideable<SlotConfiguration> configuration, ProgramSlot baseProgram)
		{
			if (configuration.AsEnumerable().Any(conf => this.GetProgramTemplatesBasedOnTarget(data, new[] { conf }).Any()))
			{
				return true;
			}

			if (baseProgram == ProgramSlot.None)
			{
				return configuration.AsEnumerable().Any(conf => (conf.RationaleValue?.Name == null) && !conf.ProgramValue.Name.Equals("PTM.Template.PhoneMic"));
			}

			return false;
		}
	}
}
