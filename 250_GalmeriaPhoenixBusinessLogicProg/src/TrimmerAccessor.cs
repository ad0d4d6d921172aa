/*
 * Reads and changes hearing-instrument program settings in two ways: through the injected trimmer
 * engine, and by editing production-register units held in the session data. Most trimmer methods
 * follow the same steps: build a TrimmerParameter from the session data, query locators by path,
 * read the current trimmers if needed, collect TrimmerActions, and pass them all to one Execute
 * call. Other methods edit in-memory units directly. These update the ProgramSlotAssignment
 * entries, copy P1 units into shadow-calculated programs, and copy assignments between sides. The
 * static tables link slots, program ids and label trimmer names. They are shared by the label
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
	/// <summary>
	/// Exported as a singleton, so one instance serves every caller. Its only fields are the
	/// injected engine, the configuration accessor and the logger; each method receives the session
	/// data it works on as an argument.
	/// </summary>
	[Export(typeof(ITrimmerAccessor), IsSingleton = true)]
	internal class TrimmerAccessor : ITrimmerAccessor, ILoggable
	{
		private readonly IConfigurationAccessor configurationAccessor;
		private readonly ITrimmerEngine trimmerEngine;
		/// <summary>
		/// Maps a slot to its label trimmer name for SetProgramLabel. Only this table has an entry
		/// for Default. A slot missing from it makes the indexer throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<ProgramSlot, string> ProgramSlotToProgramLabelTrimmer = new Dictionary<ProgramSlot, string>
		{
			{ ProgramSlot.Program1, "LabelP1" },
			{ ProgramSlot.Program2, "LabelP2" },
			{ ProgramSlot.Program3, "LabelP3" },
			{ ProgramSlot.Program4, "LabelP4" },
			{ ProgramSlot.ProgramTv, "LabelPTV" },
			{ ProgramSlot.OneTouch, "LabelPRemoteMic" },
			{ ProgramSlot.Default, "LabelDefault" }
		};

		/// <summary>
		/// Used by GetProgramLabelFromProdRegs. Any program id not listed here throws
		/// KeyNotFoundException from the indexer.
		/// </summary>
		private static readonly Dictionary<ProgramId, string> ProgramIdToProgramLabelTrimmer = new Dictionary<ProgramId, string>
		{
			{ ProgramId.Program1, "LabelP1" },
			{ ProgramId.Program2, "LabelP2" },
			{ ProgramId.Program3, "LabelP3" },
			{ ProgramId.Program4, "LabelP4" },
			{ ProgramId.ProgramTv, "LabelPTV" },
			{ ProgramId.OneTouch, "LabelPRemoteMic" }
		};

		/// <summary>
		/// Inverse of the ProgramId table. TakeLabelsFromSessionData uses it to decide which label
		/// trimmers it writes. Names such as LabelDefault have no entry here and are skipped.
		/// </summary>
		private static readonly Dictionary<string, ProgramId> ProgramLabelTrimmerToProgramId = new Dictionary<string, ProgramId>
		{
			{ "LabelP1", ProgramId.Program1 },
			{ "LabelP2", ProgramId.Program2 },
			{ "LabelP3", ProgramId.Program3 },
			{ "LabelP4", ProgramId.Program4 },
			{ "LabelPTV", ProgramId.ProgramTv },
			{ "LabelPRemoteMic", ProgramId.OneTouch }
		};

		/// <summary>
		/// Compared against trimmer values to read on/off state, and written to switch trimmers on.
		/// </summary>
		private const string EnableValue = "Enable";

		private const string DisableValue = "Disable";
		/// <summary>
		/// Format string for Log().Error; the parameter name fills the placeholder.
		/// </summary>
		private const string ParameterIsNull = "{0} is null";

		public ILogging Logging { get; private set; }

		/// <summary>
		/// For each program that passes the standard-program filter, writes into the UserSlot entry
		/// of that side's ProgramSlotAssignment unit. It writes "Empty" when the side has no prod
		/// regs for the program, else the program's short name. Without the unit it logs and
		/// changes nothing. Single throws when the matching UserSlot entry is missing or
		/// duplicated.
		/// </summary>
		public void UpdateProgramSlotAssignmentGlobal(SessionData data, StrictSide side)
		{
			var hiProdRegs = data.HISystemConfiguration.HIProdRegs.Value(side);

			// SingleOrDefault returns null when there is no such unit, but throws when more than
			// one has this name.
			var programSlotUnit = hiProdRegs.GeneralUnits.SingleOrDefault(item => item.Name.Equals("ProgramSlotAssignment"));

			if (programSlotUnit == null)
			{
				this.Log().Error("ProgramSlotAssignment unit is not availble");
				return;
			}

			foreach (ProgramId programId in Enum.GetValues(typeof(ProgramId)))
			{
				// The two helpers below accept only Program1 to Program4 and throw
				// ArgumentException for anything else, so this filter must let no other id
				// through.
				if (programId.IsStandardProgram())
				{
					var userSlotName = ProgramSlotToUserSlot(programId.ToProgramSlot());

					var prodRegsUnit = programSlotUnit.StringValue.Single(prodRegs => prodRegs.Name.Equals(userSlotName));
									 // Example: for Program2, hiProdRegs[Program2] null gives
									 // UserSlot2 = "Empty"; otherwise UserSlot2 = "P2".
									 prodRegsUnit.Value = hiProdRegs[programId] == null ? "Empty" : ProgramIdToProgramSlotString(programId);	
				}

			}

		}

		/// <summary>
		/// Program1 to Program4 map to UserSlot1 to UserSlot4; every other slot throws
		/// ArgumentException.
		/// </summary>
		private static string ProgramSlotToUserSlot(ProgramSlot slot)
		{
			switch (slot)
			{
				case ProgramSlot.Program1:
					return "UserSlot1";
				case ProgramSlot.Program2:
					return "UserSlot2";
				case ProgramSlot.Program3:
					return "UserSlot3";
				case ProgramSlot.Program4:
					return "UserSlot4";
				default:
					throw new ArgumentException("Unsupported program slot value");
			}
		}

		/// <summary>
		/// Program1 to Program4 map to "P1" to "P4"; every other id throws ArgumentException.
		/// </summary>
		private static string ProgramIdToProgramSlotString(ProgramId programId)
		{
			switch (programId)
			{
				case ProgramId.Program1:
					return "P1";
				case ProgramId.Program2:
					return "P2";
				case ProgramId.Program3:
					return "P3";
				case ProgramId.Program4:
					return "P4";
				default:
					throw new ArgumentException("Unsupported program id value");
			}
		}

		/// <summary>
		/// On each selected side, every user program whose template is ShadowCalculated receives
		/// P1's units, except those bypassed in CopyBaseProgramToShadow. It then receives an
		/// InputSource taken from either P1 or the AutophoneShadow program, chosen by its position.
		/// Returns at once when data or its InstrumentSelection is null.
		/// </summary>
		public void EnforceShadowProgramsRules(SessionData data)
		{
			if (data?.InstrumentSelection == null)
			{
				return;
			}

			foreach (var visitSide in data.InstrumentSelection.StrictSides())
			{
				var instrumentSelectionData = data.InstrumentSelection.Value(visitSide);
				var hiProdRegs = data.HISystemConfiguration.HIProdRegs.Value(visitSide);

				var originalP1 = hiProdRegs[ProgramId.Program1];

				// May be null; CopyInputSourceProdRegs then logs the null source and leaves that
				// shadow's InputSource as it is.
				var originalShadow = hiProdRegs.ProgramUnits.SingleOrDefault(e => e.ProgramId == ProgramId.AutophoneShadow);
				// Slot count configured for this side's instrument key; the index is compared
				// against it below.
				var numberOfPrograms = this.configurationAccessor.GetSlotCount(data.InstrumentSelection.Value(visitSide).InstrumentKey);
				// The loop visits only the first numberOfUserPrograms entries of ProgramSetups.
				var numberOfUserPrograms = ProgramManagementToolBox.CountUserPrograms(instrumentSelectionData.Programs.ProgramSetups);
				
				for (int counter = 0; counter < numberOfUserPrograms; counter++)
				{
					var currentProgram = instrumentSelectionData.Programs.ProgramSetups[counter];
					var currentProdRegs = hiProdRegs[currentProgram.ProgramId];

					if (currentProgram.ProgramTemplate != "PTM.Template.ShadowCalculated")
					{
						continue;
					}

					// The base copy skips InputSource, so the step after it is the only place the
					// shadow's InputSource is set.
					CopyBaseProgramToShadow(originalP1, currentProdRegs);

					// Example: with a slot count of 4, a shadow at index 4 takes P1's InputSource,
					// while one at index 2 takes the AutophoneShadow program's.
					if (counter >= numberOfPrograms)
					{
						CopyInputSourceProdRegs(originalP1, currentProdRegs);
					}
					else
					{
						CopyInputSourceProdRegs(originalShadow, currentProdRegs);
					}
				}
			}
		}

		/// <summary>
		/// On each selected side whose AssignAutoPhoneProgram is not "P1", works out which program
		/// should be assigned from the AutoPhoneProgram mode. All resulting changes go to the
		/// engine in one Execute call. Returns early when neither trimmer is found.
		/// </summary>
		public void ValidateAssignedAutophoneProgram(SessionData data)
		{
			TrimmerParameter trimmerParameter = new TrimmerParameter(data);
			var autophoneLocators = this.trimmerEngine.QueryTrimmerLocator(trimmerParameter, "SystemPart=HearingInstrument\\Side=*\\Unit=AuxDetection\\Name=AssignAutoPhoneProgram", "SystemPart=HearingInstrument\\Side=*\\Unit=AuxDetection\\Name=AutoPhoneProgram");
			if (autophoneLocators.Length == 0)
			{
				return;
			}

			var autophoneTrimmers = this.trimmerEngine.GetTrimmers(trimmerParameter, autophoneLocators);

			var instrumentSelection = data.InstrumentSelection;

			var trimmerActions = new List<TrimmerAction>();
			foreach (var side in instrumentSelection.StrictSides())
			{
				// Array.Find gives null when this side has no such trimmer, and the
				// null-conditional then makes the value null.
				string? assignedAutophone = Array.Find(autophoneTrimmers, trimmer => trimmer.Locator.Side.Equals(side) && trimmer.Locator.Name == "AssignAutoPhoneProgram")?.Value;
				// An assignment of "P1" is left as it is.
				if (assignedAutophone == "P1")
				{
					continue;
				}

				// An action is only built when this side has an AssignAutoPhoneProgram locator to
				// write to.
				var autophoneLocator = Array.Find(autophoneLocators, item => item.Side.Equals(side) && item.Name == "AssignAutoPhoneProgram");
				if (autophoneLocator != null)
				{
					string? currentAutophone = Array.Find(autophoneTrimmers, trimmer => trimmer.Locator.Side.Equals(side) && trimmer.Locator.Name == "AutoPhoneProgram")?.Value;
					var trimmerAction = GetTrimmerActionForChangingAutophone(instrumentSelection.Value(side), autophoneLocator, assignedAutophone, currentAutophone);
					if (trimmerAction != null)
					{
						trimmerActions.Add(trimmerAction);
					}
				}
			}

			// Skips Execute when no side needs a change.
			if (trimmerActions.Count > 0)
			{
				this.trimmerEngine.Execute(trimmerParameter, trimmerActions.ToArray());
			}
		}

		/// <summary>
		/// Sets ProgramChangeOnOff to Enable on each selected side that has it. When
		/// BinauralBroadbandOnOff reads Enable, it also enables BinauralProgramChangeOnOff. If no
		/// ProgramChangeOnOff locator exists at all, nothing is done, not even the binaural step.
		/// </summary>
		public void EnableProgramSwitch(SessionData data)
		{
			var instrumentSelection = data.InstrumentSelection;
			var trimmerParameter = new TrimmerParameter(data);
			var trimmerLocatorsProgramChangeOnOff = this.trimmerEngine.QueryTrimmerLocator(trimmerParameter, "SystemPart=HearingInstrument\\Side=*\\Unit=LocalControl\\Name=ProgramChangeOnOff");
			if (trimmerLocatorsProgramChangeOnOff.Any())
			{
				var trimmerActions = new List<TrimmerAction>();
				
					foreach (var side in instrumentSelection.StrictSides())
					{
						var trimmerLocator = trimmerLocatorsProgramChangeOnOff.SingleOrDefault(item => item.Side.Equals(side));

						if (trimmerLocator != null)
						{
							var trimmerAction = new TrimmerAction
							{
								Locator = trimmerLocator,
								Value = EnableValue
							};

							trimmerActions.Add(trimmerAction);
						}
					}

					var trimmerLocatorsBinauralBroadbandOnOff = this.trimmerEngine.QueryTrimmerLocator(trimmerParameter, "SystemPart=WholeSystem\\Unit=Binaural\\Name=BinauralBroadbandOnOff");
					if (trimmerLocatorsBinauralBroadbandOnOff.Any())
					{
						// Single throws if GetTrimmers returns none or more than one trimmer for
						// this locator.
						var binauralBroadbandOnOffTrimmer = this.trimmerEngine.GetTrimmers(trimmerParameter, trimmerLocatorsBinauralBroadbandOnOff).Single();

						if (binauralBroadbandOnOffTrimmer.Value.Equals(EnableValue))
						{
							var trimmerActionBinProgOn = new TrimmerAction
							{
								Locator = TrimmerLocator.Parse("SystemPart=WholeSystem\\Unit=Binaural\\Name=BinauralProgramChangeOnOff"),
								Value = EnableValue
							};

							trimmerActions.Add(trimmerActionBinProgOn);
						}
					}

					this.trimmerEngine.Execute(trimmerParameter, trimmerActions.ToArray());
			}
		}

		/// <summary>
		/// Writes the label to the slot's label trimmer on every returned locator. Returns true
		/// only when the engine reports at least one modified trimmer. So false also covers a label
		/// that was already set and a query with no locators.
		/// </summary>
		public bool SetProgramLabel(SessionData data, ProgramSlot slot, string label)
		{
			var trimmerPath = "SystemPart=HearingInstrument\\Side=*\\Unit=ProgramLabels\\Name=" + ProgramSlotToProgramLabelTrimmer[slot];
			var parameter = new TrimmerParameter(data);
			var locators = this.trimmerEngine.QueryTrimmerLocator(parameter, trimmerPath);
			var actions = new List<TrimmerAction>();
			foreach (var locator in locators)
			{
				var action = new TrimmerAction
				{
					Locator = locator,
					Value = label
				};

				actions.Add(action);
			}

			var results = this.trimmerEngine.Execute(parameter, actions.ToArray());
			// The locator list is built into a string only when info logging is on.
			if (!results.ModifiedTrimmers.Any() && this.Log().IsInfoEnabled)
			{
				var sb = new StringBuilder();
				locators.ForEach(item => sb.AppendLine(item.ToString()));

				this.Log().Info($"Trimmer was not modified. Probably has correct value already: {sb}");
			}

			return results.ModifiedTrimmers.Any();
		}

		/// <summary>
		/// The side is fixed in the path, so, for example, Left and Program3 query
		/// "...Side=Left\Unit=ProgramLabels\Name=LabelP3". Returns null when no locator or no
		/// trimmer comes back.
		/// </summary>
		public string? GetProgramLabelFromProdRegs(SessionData data, StrictSide side, ProgramId program)
		{
			var parameter = new TrimmerParameter(data);
			var trimmerPath = "SystemPart=HearingInstrument\\Side=" + side.ToString() + "\\Unit=ProgramLabels\\Name=" + ProgramIdToProgramLabelTrimmer[program];
			var locators = this.trimmerEngine.QueryTrimmerLocator(parameter, trimmerPath);
			if (!locators.Any())
			{
				return null;
			}

			var trimmer = this.trimmerEngine.GetTrimmers(parameter, locators).FirstOrDefault();
			if (trimmer == null)
			{
				return null;
			}

			return trimmer.Value;
		}

		/// <summary>
		/// For every label trimmer whose name maps to a ProgramId, writes that program's label from
		/// the same side's instrument selection. It writes an empty string when the program is
		/// absent or its label is null. Single throws if two setups share the id. All writes go in
		/// one Execute call.
		/// </summary>
		public void TakeLabelsFromSessionData(SessionData data)
		{
			var instrumentSelection = data.InstrumentSelection;

			var parameter = new TrimmerParameter(data);
			var locators = this.trimmerEngine.QueryTrimmerLocator(parameter, "SystemPart=HearingInstrument\\Side=*\\Unit=ProgramLabels\\Name=*");
			var trimmerActions = new List<TrimmerAction>();
			foreach (var locator in locators)
			{
				if (ProgramLabelTrimmerToProgramId.ContainsKey(locator.Name))
				{
					var trimmerAction = new TrimmerAction
					{
						Locator = locator,
					};

					var programs = instrumentSelection.Value(locator.Side.Value).Programs.ProgramSetups.Where(item => item.ProgramId ==
						ProgramLabelTrimmerToProgramId[locator.Name]).ToList();

					if (!programs.Any())
					{
						trimmerAction.Value = string.Empty;
					}
					else
					{
						trimmerAction.Value = programs.Single().ProgramLabel ?? string.Empty;
					}

					trimmerActions.Add(trimmerAction);
				}

			}

			var results = this.trimmerEngine.Execute(parameter, trimmerActions.ToArray());
			if (!results.ModifiedTrimmers.Any() && this.Log().IsInfoEnabled)
			{
				var sb = new StringBuilder();
				locators.ForEach(item => sb.AppendLine(item.ToString()));

				this.Log().Info($"Trimmer was not modified. Probably has correct value already: {sb}");
			}
		}

		/// <summary>
		/// Reads the StartStep, EndStep and Mode trimmers from basisData and writes them into a
		/// copy of prodRegs. It then returns that copy. Each path is read and executed separately.
		/// </summary>
		public SystemProdRegs TransferAdapationManagerConfiguration(SessionData basisData, SystemProdRegs prodRegs)
		{
			string[] adapationManagerTrimmers = new []
			{
				"SystemPart=HearingInstrument\\Side=*\\Unit=AdaptationManager\\Name=StartStep",
				"SystemPart=HearingInstrument\\Side=*\\Unit=AdaptationManager\\Name=EndStep",
				"SystemPart=HearingInstrument\\Side=*\\Unit=AdaptationManager\\Name=Mode"
			};

			// The destination parameter is built from a copy of the session data that holds the
			// prodRegs copy. Writes therefore land in the returned configuration, while the other
			// session data matches basisData.
			var dataCopy = basisData.Copy();
			var systemProdRegsCopy = prodRegs.Copy();
			dataCopy.HISystemConfiguration = systemProdRegsCopy;

			var basisParam = new TrimmerParameter(basisData);
			var destinationParam = new TrimmerParameter(dataCopy);
			foreach (var adapationManagerTrimmer in adapationManagerTrimmers)
			{
				var trimmerLocator = this.trimmerEngine.QueryTrimmerLocator(basisParam, adapationManagerTrimmer);
				var trimmerActions = ToTrimmerActions(this.trimmerEngine.GetTrimmers(basisParam, trimmerLocator));				
				this.trimmerEngine.Execute(destinationParam, trimmerActions);
			}

			return systemProdRegsCopy;
		}

		/// <summary>
		/// Copies every entry value of the source side's ProgramSlotAssignment into the destination
		/// entry with the same name. Nothing happens when either side lacks the unit or its values.
		/// Single throws when the destination has no entry of that name.
		/// </summary>
		public void TransferProgramsAssignment(StrictSide source, StrictSide destination, SessionData data)
		{
			var programAssignmentSource = data.HISystemConfiguration.HIProdRegs.Value(source).GeneralUnits.SingleOrDefault(item => item.Name.Equals("ProgramSlotAssignment"));
			var programAssignmentDestination = data.HISystemConfiguration.HIProdRegs.Value(destination).GeneralUnits.SingleOrDefault(item => item.Name.Equals("ProgramSlotAssignment"));

			if (programAssignmentSource?.StringValue != null && programAssignmentDestination?.StringValue != null)
			{
				foreach (var sourceItem in programAssignmentSource.StringValue)
				{
					programAssignmentDestination.StringValue.Single(e => e.Name == sourceItem.Name).Value = sourceItem.Value;
				}
			}
		}

		/// <summary>
		/// Copies the IPhoneStream and PowerBass unit trimmers from originalData into currentData;
		/// each query is a partial path.
		/// </summary>
		public void EnforceTrimmerRules(SessionData originalData, SessionData currentData)
		{
			CopyTrimmerValues(originalData, currentData, "Unit=IPhoneStream");
			CopyTrimmerValues(originalData, currentData, "Unit=PowerBass");
		}

		/// <summary>
		/// Copies the AutoPhoneProgram and AutoPhoneMTBalance trimmers from originalData into
		/// currentData.
		/// </summary>
		public void RestoreAutophoneSettings(SessionData originalData, SessionData currentData)
		{
			CopyTrimmerValues(originalData, currentData, "Unit=AuxDetection\\Name=AutoPhoneProgram");
			CopyTrimmerValues(originalData, currentData, "Unit=AuxDetection\\Name=AutoPhoneMTBalance");
		}

		/// <summary>
		/// When tinnitus volume control is on for either side, switches it off and then on again on
		/// one side. If the binaural control was on before, it is enabled again afterwards.
		/// </summary>
		public void UpdateVCAfterDeleteProgram(SessionData data)
		{
			var trimmerRestartingCross = GetTinnitusVolumeControlStatus(data);
			if (trimmerRestartingCross.Left || trimmerRestartingCross.Right)
			{
				// Read before the toggle so the state from before the toggle is what gets
				// restored.
				bool binauralStatus = GetBinauralTinnitusVolumeControlStatus(data);
				// Example: both sides on chooses Left; only Right on chooses Right.
				StrictSide whichSideWasOn = trimmerRestartingCross.Left ? StrictSide.Left : StrictSide.Right;
				// Each ModifyTrimmer call runs its own Execute, so Disable is applied before
				// Enable.
				ModifyTrimmer(data, $"SystemPart={nameof(SystemPart.HearingInstrument)}\\Side={whichSideWasOn}\\Unit=LocalControl\\Name=TinnitusVolumeControlOnOff", DisableValue);
				ModifyTrimmer(data, $"SystemPart={nameof(SystemPart.HearingInstrument)}\\Side={whichSideWasOn}\\Unit=LocalControl\\Name=TinnitusVolumeControlOnOff", EnableValue);
				if (binauralStatus)
				{
					ModifyTrimmer(data, "SystemPart=WholeSystem\\Unit=Binaural\\Name=BinauralTinnitusVolumeControlOnOff", EnableValue);
				}
			}
		}

		/// <summary>
		/// Builds one action from a parsed path and executes it at once.
		/// </summary>
		private void ModifyTrimmer(SessionData data, string path, string value)
		{
			var trimmerActions = new List<TrimmerAction>();
			var parameter = new TrimmerParameter(data);
			trimmerActions.Add(new TrimmerAction { Locator = TrimmerLocator.Parse(path), Value = value });
			this.trimmerEngine.Execute(parameter, trimmerActions.ToArray());
		}

		/// <summary>
		/// Sides without the trimmer keep the default of Sideable&lt;bool&gt;; a side is true only
		/// when its value equals Enable.
		/// </summary>
		private Sideable<bool> GetTinnitusVolumeControlStatus(SessionData data)
		{
			var parameter = new TrimmerParameter(data);
			var trimmerLocatorsVolumeControlOnOff = this.trimmerEngine.QueryTrimmerLocator(parameter, "SystemPart=HearingInstrument\\Side=*\\Unit=LocalControl\\Name=TinnitusVolumeControlOnOff");
			var status = new Sideable<bool>();
			if (trimmerLocatorsVolumeControlOnOff != null && trimmerLocatorsVolumeControlOnOff.Any())
			{
				var trimmerTinnitusVolumeControlOnOff = this.trimmerEngine.GetTrimmers(parameter, trimmerLocatorsVolumeControlOnOff.ToArray());

				foreach (var item in trimmerTinnitusVolumeControlOnOff)
				{
					status.Assign(item.Locator.Side.Value, item.Value == EnableValue);
				}
			}
			return status;
		}

		/// <summary>
		/// False when no trimmer is returned or its value is not Enable.
		/// </summary>
		private bool GetBinauralTinnitusVolumeControlStatus(SessionData data)
		{
			var parameter = new TrimmerParameter(data);
			var trimmerLocatorsBinauralVolumeControlOnOff = this.trimmerEngine.QueryTrimmerLocator(parameter, "SystemPart=WholeSystem\\Unit=Binaural\\Name=BinauralTinnitusVolumeControlOnOff");
			var trimmerBinauralTinnitusVolumeControlOnOff = this.trimmerEngine.GetTrimmers(parameter, trimmerLocatorsBinauralVolumeControlOnOff.ToArray()).FirstOrDefault();
			return trimmerBinauralTinnitusVolumeControlOnOff != null && trimmerBinauralTinnitusVolumeControlOnOff.Value == EnableValue;
		}

		/// <summary>
		/// Maps the AutoPhoneProgram mode M, T or MT to a phone template. It keeps the assigned
		/// program if its template already matches. Otherwise it takes the first standard program
		/// with that template, and if none is found it falls back to ProgramId.None. Returns null
		/// when the resulting name equals the current setting. Example: mode "T" and an assigned
		/// program with the PhoneMic template, while Program2 uses PhoneCoil, gives Program2's
		/// name.
		/// </summary>
		private static TrimmerAction? GetTrimmerActionForChangingAutophone(InstrumentSelectionData instrumentSelection, TrimmerLocator locator, string? currentSetting, string? currentMode)
		{			
			string? updatedMode = null;
			switch (currentMode)
			{
				case "M":
					updatedMode = "PTM.Template.PhoneMic";
					break;
				case "T":
					updatedMode = "PTM.Template.PhoneCoil";
					break;
				case "MT":
					updatedMode = "PTM.Template.PhoneMicCoil";
					break;
			}

			var updatedProgramId = ProgramId.None;
						
			if( updatedMode != null)
			{
				var allPrograms = instrumentSelection.Programs.ProgramSetups;
				var currentlyConfiguredProgram = allPrograms.FirstOrDefault(p => p.ProgramId.ToProgramName().Equals(currentSetting));

				// The comparison with true also covers a null program, which then falls to the
				// search.
				if ( currentlyConfiguredProgram?.ProgramTemplate.Equals(updatedMode) == true)
				{
					updatedProgramId = currentlyConfiguredProgram.ProgramId;
				}
				else
				{
					
					foreach (var entry in allPrograms)
					{
						if ( entry.ProgramId.IsStandardProgram() && entry.ProgramTemplate.Equals(updatedMode))
						{
							updatedProgramId = entry.ProgramId;
							break;
						}
					}
				}
			}

			var updatedSetting = updatedProgramId.ToProgramName();

			if (updatedSetting == currentSetting)
			{
				return null;
			}

			var trimmerAction = new TrimmerAction
			{
				Locator = locator,
				Value = updatedSetting
			};

			return trimmerAction;

		}

		/// <summary>
		/// Queries the given path on originalData and keeps only trimmers whose value is among
		/// their PossibleValues. It writes those to currentData in one Execute call. It returns
		/// early when nothing is left to copy.
		/// </summary>
		private void CopyTrimmerValues(SessionData originalData, SessionData currentData, string trimmerQuery)
		{
			TrimmerParameter originalParameter = new TrimmerParameter(originalData);
			TrimmerLocator[] iPhoneHelperTrimmerLocators = this.trimmerEngine.QueryTrimmerLocator(originalParameter, trimmerQuery);
			if (iPhoneHelperTrimmerLocators == null || !iPhoneHelperTrimmerLocators.Any())
			{
				return;
			}

			// Trimmers with null PossibleValues, or with a value not in that list, are dropped.
			Trimmer[]? iphoneHelperTrimmers = this.trimmerEngine.GetTrimmers(originalParameter, iPhoneHelperTrimmerLocators)?.Where(trimmer => trimmer != null && trimmer.PossibleValues?.Contains(trimmer.Value) == true)?.ToArray();
			if (iphoneHelperTrimmers == null || !iphoneHelperTrimmers.Any())
			{
				return;
			}

			TrimmerAction[] trimmerActions = ToTrimmerActions(iphoneHelperTrimmers);
			TrimmerParameter currentParameter = new TrimmerParameter(currentData);
			this.trimmerEngine.Execute(currentParameter, trimmerActions);
		}

		/// <summary>
		/// Null entries are skipped; each action keeps the trimmer's own locator and value.
		/// </summary>
		private static TrimmerAction[] ToTrimmerActions(IEnumerable<Trimmer?> originalValues)
		{
			return originalValues.Where(value => value != null).Select(value => new TrimmerAction { Value = value!.Value, Locator = value.Locator }).ToArray();

		}

		/// <summary>
		/// Replaces each shadow unit that shares a name with a base unit by a copy of that base
		/// unit. The five bypassed names are left as they are. A missing shadow unit is logged and
		/// skipped, and a null argument is logged and ends the call.
		/// </summary>
		private void CopyBaseProgramToShadow(ProgramProdRegs? baseProgram, ProgramProdRegs? shadowProgram)
		{
			if (baseProgram is null)
			{
				this.Log().Error(ParameterIsNull, nameof(baseProgram));
				return;
			}

			if (shadowProgram is null)
			{
				this.Log().Error(ParameterIsNull, nameof(shadowProgram));
				return;
			}

			string[] bypassedProgramUnits = { "InputSource", "NoiseSuppression", "TinnitusSound", "BinauralProcessing", "DECS" };

			foreach (var baseUnit in baseProgram.ProgramUnits)
			{
				if (bypassedProgramUnits.Contains(baseUnit.Name))
				{
					continue;
				}

				int shadowUnitIndex = Array.FindIndex(shadowProgram.ProgramUnits, e => e.Name.Equals(baseUnit.Name));
				if (shadowUnitIndex < 0)
				{
					this.Log().Error("{0} does not have {1}", nameof(shadowProgram), baseUnit.Name);
					continue;
				}

				// The array element is replaced with the returned copy; the existing unit object
				// is not edited.
				shadowProgram.ProgramUnits[shadowUnitIndex] = CopyUnit(shadowProgram.ProgramUnits[shadowUnitIndex], baseUnit);
			}
		}

		/// <summary>
		/// Replaces the destination's InputSource with a copy of the source's. It returns silently
		/// when the source has none, and logs when the destination has none.
		/// </summary>
		private void CopyInputSourceProdRegs(ProgramProdRegs? source, ProgramProdRegs? destination)
		{
			if (destination is null)
			{
				this.Log().Error(ParameterIsNull, nameof(destination));
				return;
			}

			if (source is null)
			{
				this.Log().Error(ParameterIsNull, nameof(source));
				return;
			}

			var baseInputSource = source.ProgramUnits.SingleOrDefault(e => e.Name.Equals("InputSource"));
			if (baseInputSource is null)
			{
				return;
			}

			int shadowInputSourceIndex = Array.FindIndex(destination.ProgramUnits, e => e.Name.Equals(baseInputSource.Name));
			if (shadowInputSourceIndex >= 0)
			{
				destination.ProgramUnits[shadowInputSourceIndex] = CopyUnit(destination.ProgramUnits[shadowInputSourceIndex], baseInputSource);
			}
			else
			{
				this.Log().Error("{0} does not have {1}", nameof(destination), baseInputSource.Name);
			}
		}

		/// <summary>
		/// Returns the destination unchanged when the names differ. Otherwise it returns a copy of
		/// the source whose values take their Locator from the destination value of the same name.
		/// Single throws when the destination lacks one of those names.
		/// </summary>
		private ProdRegsUnit CopyUnit(ProdRegsUnit destinationUnit, ProdRegsUnit sourceUnit)
		{
			if (destinationUnit.Name != sourceUnit.Name)
			{
				this.Log().Error("CopyUnit: Wring units to copy. {0} -> {1}", sourceUnit.Name, destinationUnit.Name);
				return destinationUnit;
			}

			var copy = sourceUnit.Copy();
			var destinationUnitProperties = destinationUnit.ProdRegs().ToArray();
			foreach (ProdRegsValue item in copy.ProdRegs())
			{
				HiProdRegsLocator locator = destinationUnitProperties.Single(e => e.Name == item.Name).Locator;

				// item.Locator is set to null after deserializing, so we are copying Locator from the original values.
				item.Locator = locator;
			}

			return copy;
		}

		/// <summary>
		/// Logging is optional and may be null; the engine and configuration accessor are needed by
		/// most methods.
		/// </summary>
		[ImportingConstructor]
		public TrimmerAccessor(IConfigurationAccessor configurationAccessor, ITrimmerEngine trimmerEngine, [Instance(IsOptional = true)] ILogging<TrimmerAccessor> logging = null)
		{
			Logging = logging;
			this.configurationAccessor = configurationAccessor;
			this.trimmerEngine = trimmerEngine;
		}

	}
}
