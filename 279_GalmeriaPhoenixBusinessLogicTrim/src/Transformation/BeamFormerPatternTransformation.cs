/*
 * Reads and writes the BeamFormerPattern string prod reg for one or two sides, and never
 * overwrites a side whose value is "FrontMic". GetTrimmer accepts one or two such regs. With two
 * regs, a trimmer with no side and both instruments present, it uses the non-FrontMic value or
 * requires both values to be equal. Execute requires a program slot, takes the allowed sides from
 * NoiseSuppressionTransformationHelper and writes the requested value to each allowed side's reg.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export("BeamFormerPatternTransformation", new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class BeamFormerPatternTransformation : ITrimmerTransformation
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public BeamFormerPatternTransformation([Instance(IsOptional = true)]ILogging<BeamFormerPatternTransformation> logging = null)
        {
            Logging = logging;
        }

        public string Name
        {
            get { return "BeamFormerPatternTransformation"; }
        }

        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            StringProdRegs[] prodRegs = arguments.AccessibleProdRegs.OfType<StringProdRegs>().Where(t => t.Name == "BeamFormerPattern").ToArray();
            // Only one reg per side is expected, so zero or more than two matching regs fail
            // immediately.
            if (prodRegs.Length < 1 || prodRegs.Length > 2)
            {
                throw new ArgumentException("Unexpected number of available BeamFormerPattern ProdRegs");
            }
            string value = prodRegs[0].Value;
            // With two regs but a sided trimmer, or without both instruments, the first reg's
            // value is shown unchanged.
            if (prodRegs.Length == 2)
            {
                if (!arguments.TrimmerDefinition.Side.HasValue && arguments.InstrumentSelectionData.HasBoth())
                {
                    //If any of the ProdRegs are set to Front Mic port then use the other one
                    if (prodRegs.Any(p => p.Value == "FrontMic"))
                    {
                        // Example: values "FrontMic" and "Omni" give "Omni". If both are
                        // "FrontMic", the second value is taken, so "FrontMic" is shown.
                        value = prodRegs[0].Value == "FrontMic"
                            ? prodRegs[1].Value
                            : prodRegs[0].Value;
                    }
                    else if (prodRegs[0].Value != prodRegs[1].Value)// Both sides values should be the same. If not something is wrong!
                    {
                        throw new ArgumentException("Values on both sides should be equal. " + prodRegs[0].Value + " != " + prodRegs[1].Value);
                    }
                }
            }
            return arguments.CreateDefaultStringTrimmer(value);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            StringProdRegs[] prodRegs = arguments.AccessibleProdRegs.OfType<StringProdRegs>().Where(t => t.Name == "BeamFormerPattern").ToArray();
            if (prodRegs.Length < 1 || prodRegs.Length > 2)
            {
                throw new ArgumentException("Unexpected number of available ProdRegs");
            }
            if (!arguments.TrimmerDefinition.ProgramSlot.HasValue)
            {
                throw new ArgumentException("Program slot is not defined. Not executed.");
            }

            StrictSide[] possibleSides = NoiseSuppressionTransformationHelper.AllowedSides(arguments).ToArray();

            // When no side is allowed, nothing is written and false is returned.
            if (!possibleSides.Any())
            {
                return false;
            }

            string value = arguments.TrimmerChangeAction.Value;

            bool changed = false;
            if (prodRegs.Length == 1)
            {
                // A single reg on a sided trimmer with one instrument is written directly, without
                // matching the reg's side against the allowed sides.
                if (arguments.TrimmerDefinition.Side.HasValue
                    && NoiseSuppressionTransformationHelper.HasOneInstrument(arguments))
                {
                    // Don't change front mic
                    if (prodRegs[0].Value == "FrontMic")
                    {
                        return false;
                    }
                    else
                    {
                        changed = prodRegs[0].Value != value;
                        prodRegs[0].Value = value;
                        return changed;
                    }
                }
            }
            foreach (var side in possibleSides)
            {
                // Each allowed side takes its own reg. A side without a reg is skipped, and
                // SingleOrDefault throws if two regs share a side.
                StringProdRegs p = prodRegs.SingleOrDefault(p2 => p2.Locator.Side == side);
                // Don't change front mic
                if (p != null && p.Value != "FrontMic")
                {
                    // The |= keeps changed true once any side has actually changed, even if later
                    // sides already held the value.
                    changed |= p.Value != value;
                    p.Value = value;
                }
            }
            return changed;
        }
    }
}
