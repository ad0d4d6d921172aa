/*
 * Handles a trimmer change action for the tinnitus validation chain and reports which trimmers it
 * affected. An "Off" value is only passed to the injected info-mic-path validation. Any other
 * value needs a program slot. For that program, the code sets every tinnitus "LevelSteeringOn"
 * register that is On to Off. It also sets the frequency lowering "Active" register to Off on each
 * located side. It then runs the info-mic-path validation on the same, now modified, arguments and
 * merges its locators into the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
	[Export(typeof(ITrimmersValidation), IsSingleton = true)]
	class TinnitusMuteMicrophoneValidation : ITrimmersValidation
	{
		private const string FrequencyLoweringEnableName = "FrequencyLoweringEnable";
		private readonly ITinnitusEngine tinnitusEngine;
		private readonly ITrimmersValidation infoMicPathValidation;

		[ImportingConstructor]
		public TinnitusMuteMicrophoneValidation(ITinnitusEngine tinnitusEngine, [Instance("InfoMicPathValidation")] ITrimmersValidation infoMicPathValidation)
		{
			this.tinnitusEngine = tinnitusEngine;
			this.infoMicPathValidation = infoMicPathValidation;
		}

		public string Name
		{
			get { return nameof(TinnitusMuteMicrophoneValidation); }
		}

		public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
		{
			var action = arguments.ChangeAction as TrimmerAction;
			if (action == null)
				throw new ArgumentException("Change action should be a trimmer action", nameof(arguments));

			// Materialized once because these locators are enumerated twice: when disabling
			// frequency lowering and again in the returned sequence.
			var frequencyLoweringLocators = GetFrequencyLoweringLocators(arguments, action).ToArray();

			if (action.Value == "Off") 
			{
				return infoMicPathValidation.ValidateTrimmers(arguments);
			}

			// The program slot is only needed past the "Off" branch, so a missing slot throws only
			// for other values.
			var programSlot = action.Locator.ProgramSlot;
			if (!programSlot.HasValue)
				throw new ArgumentException("Program slot not defined in Tinnitus Mute Microphone validation", nameof(arguments));
			var programId = programSlot.Value.ProgramSlotToProgramId();


			var levelSteeringProdRegs = GetLevelSteeringProdRegs(arguments, programId);

			// Becomes true only if at least one register was actually On, which selects the wider
			// result below.
			var levelSteeringWasDisabled = false;
			foreach (var pr in levelSteeringProdRegs)
			{
				if (pr.Value == OffOnStringValues.On)
				{
					pr.Value = OffOnStringValues.Off;
					levelSteeringWasDisabled = true;
				}
			}

			DisableFrequencyLowering(frequencyLoweringLocators, arguments, programId);

			// Runs after both register changes, so the delegated validation sees the disabled
			// values.
			var infoMicPathTrimmerLocators = infoMicPathValidation.ValidateTrimmers(arguments);

			if (!levelSteeringWasDisabled)
				return frequencyLoweringLocators.Concat(infoMicPathTrimmerLocators);

			// The Where is lazy and only runs when the caller enumerates it. It keeps locators in
			// the changed slot that name any of the four listed unit/name pairs.
			return arguments.TrimmersToValidate
				.Where(locator =>
				{
					if (locator.ProgramSlot.HasValue && locator.ProgramSlot.Value == programSlot.Value)
					{
						return locator.Unit == "Tinnitus" && locator.Name == "LevelSteeringOn"
							   || locator.Unit == "DECS" && locator.Name == "CompressionRelax"
							   || locator.Unit == "DECS" && locator.Name == "GainRelax"
							   || locator.Unit == "FrequencyLowering" && locator.Name == FrequencyLoweringEnableName;
					}

					return false;
				}).Concat(infoMicPathTrimmerLocators);
		}

		private IEnumerable<StringProdRegs> GetLevelSteeringProdRegs(TrimmerValidateArguments arguments, ProgramId programId)
		{
			var supportedSides = TinnitusValidationHelper.FindTinnitusSupportedSides(arguments, programId, tinnitusEngine);
			return TinnitusValidationHelper.FindStringProdRegs(arguments, programId,
				supportedSides, UnitNames.TinnitusSound, "LevelSteeringOn");
		}

		private static IEnumerable<TrimmerLocator> GetFrequencyLoweringLocators(TrimmerValidateArguments arguments,
			TrimmerAction action)
		{
			var changedProgramSlot = action.Locator.ProgramSlot;

			var supportedFrequencyLoweringLocators = arguments.TrimmersToValidate.Where(x => x.Name == FrequencyLoweringEnableName);
			// Without a slot on the action, locators from every program are kept.
			if (changedProgramSlot.HasValue)
				return supportedFrequencyLoweringLocators.Where(x => x.ProgramSlot == changedProgramSlot.Value);
			
			return supportedFrequencyLoweringLocators;
		}

		private static void DisableFrequencyLowering(IEnumerable<TrimmerLocator> frequencyLoweringLocators,
			TrimmerValidateArguments arguments, ProgramId programId)
		{
			foreach (var flLocator in frequencyLoweringLocators)
			{
				// Locators with no side are skipped. Single throws unless exactly one "Active"
				// register exists in that unit.
				if (flLocator.Side.HasValue)
				{
					var flProdReg = arguments.ProdRegs.HIProdRegs.Value(flLocator.Side.Value)
						.GetProgramProdRegsUnit(programId, FrequencyLoweringEnableName)
						.StringValue.Single(x => x.Name == "Active");
					flProdReg.Value = OffOnStringValues.Off;
				}
			}
		}
	}
}
