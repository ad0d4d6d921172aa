/*
 * Maps a four-way auto-phone trimmer onto three string registers. Execute writes the register
 * settings for the chosen value and reports whether any of them differed. GetTrimmer reads the
 * same three registers back on the locator's side and program and derives the trimmer value
 * through AutoPhoneHelper.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class AutoPhoneProgramTransformation : ITrimmerTransformation, ILoggable
    {
        [ImportingConstructor]
        public AutoPhoneProgramTransformation([Instance(IsOptional = true)] ILogging<AutoPhoneProgramTransformation>? logging = null)
        {
            this.Logging = logging;
        }

        public ILogging? Logging { get; private set; }

        public string Name => "AutoPhoneProgramTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public bool Execute(TrimmerChangeArguments arguments)
        {
            var changed = false;
            // The action must be set, and values other than these four write nothing and return
            // false. On bool, |= doesn't short-circuit, so every register in a case is written
            // even after a change is found. For example, "MT" with GmrDetection already Enable,
            // AuxiliaryInput Default and MicrophoneInput Off gives false, false, true, so true.
            switch (arguments.TrimmerChangeAction!.Value)
            {
                // "Off" leaves AuxiliaryInput untouched.
                case "Off":
                    changed = ChangeProdRegs(arguments, "GmrDetection", "Disable");
                    changed |= ChangeProdRegs(arguments, "MicrophoneInput", "Off");
                    break;
                case "T":
                    changed = ChangeProdRegs(arguments, "GmrDetection", "Enable");
                    changed |= ChangeProdRegs(arguments, "AuxiliaryInput", "Default");
                    changed |= ChangeProdRegs(arguments, "MicrophoneInput", "Off");
                    break;
                case "M":
                    changed = ChangeProdRegs(arguments, "GmrDetection", "Enable");
                    changed |= ChangeProdRegs(arguments, "AuxiliaryInput", "Off");
                    changed |= ChangeProdRegs(arguments, "MicrophoneInput", "Default");
                    break;
                case "MT":
                    changed = ChangeProdRegs(arguments, "GmrDetection", "Enable");
                    changed |= ChangeProdRegs(arguments, "AuxiliaryInput", "Default");
                    changed |= ChangeProdRegs(arguments, "MicrophoneInput", "Minus6dB");
                    break;
            }

            return changed;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var gmrDetectionProdReg = arguments.GetProdReg<StringProdRegs>("GmrDetection")!.Value;
            var microphoneInputProdReg = arguments.GetProdReg<StringProdRegs>("MicrophoneInput")!.Value;
            var fmInputProdReg = arguments.GetProdReg<StringProdRegs>("AuxiliaryInput")!.Value;
            var trimmerValue = AutoPhoneHelper.GetTrimmerValueFromProdRegsValues(gmrDetectionProdReg, microphoneInputProdReg, fmInputProdReg);
            // Throws InvalidOperationException if the derived value isn't among the trimmer's
            // possible values.
            return arguments.CreateDefaultStringTrimmer(trimmerValue);
        }

        private static bool ChangeProdRegs(TrimmerTransformationArguments arguments, string prodRegsName, string newValue)
        {
            var prodRegs = arguments.GetProdReg<StringProdRegs>(prodRegsName)!;
            // The comparison is case-sensitive and ordinal, and the new value is written whether
            // or not it differs.
            var changed = !prodRegs.Value.Equals(newValue);
            prodRegs.Value = newValue;
            return changed;
        }
    }
}
