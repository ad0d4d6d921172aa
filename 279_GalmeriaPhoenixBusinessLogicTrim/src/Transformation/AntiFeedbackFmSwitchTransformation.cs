/*
 * Switches anti-feedback between off, on and a music configuration, and reports the current
 * setting as a string trimmer. Execute writes the "On" and "Configuration" anti-feedback registers
 * from the requested value. Only when one of them actually changed does it rerun the injected
 * generic feedback-limit transformation, separately for the left and right accessible registers.
 * GetTrimmer reads the same registers back. It shows a value other than "Off" only when a
 * microphone path exists and is on and the program counts as real by slot, controls or binaural
 * pairing.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
	using System.Linq;
	using Syrora.MpConfig;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	// using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Interface.Contracts;
	using Galmeria.Phoenix.Composition;

	[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
	internal class AntiFeedbackFmSwitchTransformation : ITrimmerTransformation, ILoggable
	{
		private readonly IQueryVariabilityModel queryVariabilityModel;
		/// <summary>
		/// Injected by instance name; Execute reruns it per side after the anti-feedback registers
		/// change.
		/// </summary>
		private readonly ITrimmerTransformation feedbackLimitGenericTransformation;

		[ImportingConstructor]
		public AntiFeedbackFmSwitchTransformation(IQueryVariabilityModel queryVariabilityModel, [Instance("FeedbackLimitGenericTransformation")] ITrimmerTransformation feedbackLimitGenericTransformation, [Instance(IsOptional = true)] ILogging<AntiFeedbackFmSwitchTransformation> logging = null)
		{
			this.Logging = logging;
			this.queryVariabilityModel = queryVariabilityModel;
			this.feedbackLimitGenericTransformation = feedbackLimitGenericTransformation;
		}

		public ILogging Logging { get; private set; }

		public string Name => "AntiFeedbackFmSwitchTransformation";

		public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

		public bool Execute(TrimmerChangeArguments arguments)
		{
			var isChanged           = false;
			var trimmableProdRegsOn = arguments.GetProdRegs<StringProdRegs>("On", "AntiFeedback");

			// Any action value other than "Off", such as "OnMusic" or "Normal", turns the switch
			// on.
			var newValueValueOn = arguments.TrimmerChangeAction.Value == "Off" ? "false" : "true";

			foreach (var prodRegs in trimmableProdRegsOn)
			{
				// isChanged turns true once any register held a different value; the assignment
				// below runs either way, so equal values are just rewritten.
				isChanged |= !newValueValueOn.Equals(prodRegs.Value);

				prodRegs.Value = newValueValueOn;
			}

			var trimmableProdRegsConfiguration = arguments.GetProdRegs<StringProdRegs>("Configuration", "AntiFeedback");

			// Only "OnMusic" selects "C1"; "Off" and every other value fall back to "C0", so
			// switching off also resets the configuration.
			var  newValueConfiguration = arguments.TrimmerChangeAction.Value == "OnMusic" ? "C1" : "C0";

			foreach (var prodRegs in trimmableProdRegsConfiguration)
			{
				isChanged |= !newValueConfiguration.Equals(prodRegs.Value);
				prodRegs.Value = newValueConfiguration;
			}

			// When no register changed, the feedback-limit pass is skipped and false reports that
			// nothing happened.
			if (!isChanged)
			{
				this.Log().Info("AntiFeedbackFmSwitchTransformation, no change in AntiFeedback settings was needed", arguments.TrimmerChangeAction.Value);
				return false;
			}

			// Each side gets its own argument set built from the original arguments, and a side
			// with no accessible registers is skipped. The sub-transformation's result is ignored
			// because true is returned anyway.
			var leftProdregs = ProdRegsUtil.GetProdRegs<ProdRegsValue>(arguments.AccessibleProdRegs, side: StrictSide.Left).ToList();

			if (leftProdregs.Any())
			{
				var leftArgs = new TrimmerChangeArguments(arguments, leftProdregs);

				this.feedbackLimitGenericTransformation.Execute(leftArgs);
			}

			var rightProdregs = ProdRegsUtil.GetProdRegs<ProdRegsValue>(arguments.AccessibleProdRegs, side: StrictSide.Right).ToList();

			if (rightProdregs.Any())
			{
				var rightArgs = new TrimmerChangeArguments(arguments, rightProdregs);

				this.feedbackLimitGenericTransformation.Execute(rightArgs);
			}

			return true;
		}

		public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
		{
			// Outside the FM slot, the trimmer appears only if this side's instrument has a
			// control wheel, push button, near-link radio or wireless RF.
			if (arguments.TrimmerLocator.ProgramSlot != ProgramSlot.FM && !HasBLEorNFMIorControls(arguments.InstrumentSelectionData.Value(arguments.TrimmerDefinition.Side.Value).InstrumentKey))
			{
				return arguments.CreateEmptyTrimmer();
			}

			var possibleValues = arguments.TrimmerDefinition.StringConfig.PossibleValues;

			var isMicOn = this.IsMicProgram(arguments) && IsMicOn(arguments);

			var trimmerState = arguments.CreateDefaultStringTrimmer("Off");

			var trimmableProdRegsOn = arguments.GetProdReg<StringProdRegs>("On", "AntiFeedback");

			// The Configuration register may be absent; config then stays null and counts as not
			// "C1" below.
			arguments.TryGetProdReg<StringProdRegs>(out var config, "Configuration", "AntiFeedback");

			// Example: "C1" gives "OnMusic"; otherwise "Normal" is used when the definition offers
			// it, else "Full".
			var newValueStringValue = config?.Value == "C1" ? "OnMusic" : possibleValues.Contains("Normal") ? "Normal" : "Full";

			// The default "Off" stays unless the On register is anything but "false", the mic path
			// exists and is on, and IsRealProgram holds.
			if (trimmableProdRegsOn.Value.Equals("false") == false && isMicOn && IsRealProgram(arguments))
			{
				trimmerState.TrimmerValue.Value = newValueStringValue;
			}
			return trimmerState;
		}

		private bool IsMicProgram(TrimmerTransformationArguments arguments)
		{
			var programTemplate = arguments.TrimmerDefinition.ProgramSetup.ProgramTemplate;
			var configuration = arguments.TrimmerDefinition.HiKey.ToHearingDeviceConfiguration();
			var micInputGain    = this.queryVariabilityModel.GetVariants(configuration, programTemplate, "PTM.MicPathInputGain");
			// A mic path exists unless exactly one variant is allowed and it is the Off gain; an
			// empty variant list also counts as a mic program.
			return micInputGain.Length != 1 || micInputGain.First() != "PTM.MicPathInputGain.Off";
		}

		private static bool IsMicOn(TrimmerTransformationArguments arguments)
		{
			var stringProdRegs = arguments.GetProdReg<StringProdRegs>("MicrophoneInput", "InputSource");
			return stringProdRegs.Value != "Off";
		}

		private bool IsRealProgram(TrimmerTransformationArguments arguments)
		{
			var instrument    = arguments.TrimmerDefinition.HiKey;

			// Real means the FM slot, this instrument having a push button or wireless RF "Yes",
			// or a binaural partner that has one.
			if (arguments.TrimmerDefinition.ProgramSlot == ProgramSlot.FM ||
					HasPushButtonOrBLE(instrument) ||
					ProgramsEnabledBinaurally(arguments))
			{
				return true;
			}

			return false;
		}

		private bool ProgramsEnabledBinaurally(TrimmerTransformationArguments arguments)
		{
			if (IsBinauralMasterEnabledAndOn(arguments))
			{
				// The partner is found by flipping this trimmer's side.
				var instrument = arguments.InstrumentSelectionData.Value(arguments.TrimmerDefinition.Side.Value.Flip()).InstrumentKey;
				if (HasPushButtonOrBLE(instrument))
				{
					return true;
				}
			}

			return false;
		}

		private bool HasBLEorNFMIorControls(HipcConfiguration instrument)
		{
			return instrument.ControlWheel() != "HIPC.ControlWheel.None" ||
					instrument.PushButton() != "HIPC.PushButton.None" ||
					instrument.NearLinkRadio() != "HIPC.NearlinkRadio.None" ||
					instrument.WirelessRF() != "HIPC.WirelessRF.No";
		}

		private static bool HasPushButtonOrBLE(HipcConfiguration hiKey)
		{
            return hiKey.HasAnyPushButton() || hiKey.WirelessRF() == "HIPC.WirelessRF.Yes";
        }

		private static bool IsBinauralMasterEnabledAndOn(TrimmerTransformationArguments arguments)
		{
			// Binaural control needs both instruments fitted, each with the NL4 near-link radio.
			if (arguments.TrimmerDefinition.InstrumentSelectionData.HasBoth() && 
				arguments.TrimmerDefinition.InstrumentSelectionData.Left.InstrumentKey.NearLinkRadio() == "HIPC.NearlinkRadio.NL4" && 
				arguments.TrimmerDefinition.InstrumentSelectionData.Right.InstrumentKey.NearLinkRadio() == "HIPC.NearlinkRadio.NL4")
			{
				// Single throws if zero or several registers are named BinauralMasterControl. A
				// register of another type becomes null through as and yields false.
				var prodReg = arguments.ReadOnlyProdRegs.Single(p => p.Name == "BinauralMasterControl") as StringProdRegs;

				if (prodReg?.Value == "Enable")
				{
					return true;
				}
			}

			return false;
		}
	}
}
