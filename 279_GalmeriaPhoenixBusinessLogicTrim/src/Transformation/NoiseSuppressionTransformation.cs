/*
 * Reads and writes a noise suppression string trimmer across the one or two registers that
 * NoiseSuppressionTransformationHelper reports as valid and accessible. GetTrimmer checks that
 * both sides agree when the trimmer has no side and both instruments are present, validates the
 * value, and shows the first register. Execute rebuilds its arguments around the valid registers
 * only. It writes the single register directly for a sided trimmer with one instrument, and
 * otherwise requires a program slot and writes every register.
 */
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export("NoiseSuppressionTransformation", typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class NoiseSuppressionTransformation : ITrimmerTransformation, ILoggable
    {
        public string Name => "NoiseSuppressionTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public NoiseSuppressionTransformation([Instance(IsOptional = true)] ILogging<NoiseSuppressionTransformation> logging = null)
        {
            Logging = logging;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var prodRegs = NoiseSuppressionTransformationHelper.GetValidAccessibleProdRegs<StringProdRegs>(arguments);
            if (prodRegs.Count < 1 || prodRegs.Count > 2)
            {
                throw new System.ArgumentException("Unexpected number of available ProdRegs");
            }

            if (prodRegs.Count == 2)
            {
                // A sided trimmer, or a single instrument, may hold differing values; the first
                // register is then shown without complaint.
                if (!arguments.TrimmerDefinition.Side.HasValue && arguments.InstrumentSelectionData.HasBoth())
                {
                    if (prodRegs[0].Value != prodRegs[1].Value)
                    {
                        throw new System.ArgumentException("Values on both sides should be equal. " + prodRegs[0].Value + " != " + prodRegs[1].Value);
                    }
                }
            }

            if (!arguments.ValidateValue(prodRegs[0].Value, out var error))
            {
                throw new InvalidValueForTrimmerException(error);
            }

            return arguments.CreateDefaultStringTrimmer(prodRegs[0].Value); // prodRegs.Count is either 1 or 2, index 0 valid
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            // Fetched as the ProdRegsValue base type so the rebuilt arguments hold every valid
            // register; the string ones are picked out after that. No valid registers returns
            // false rather than throwing.
            var prodRegs = NoiseSuppressionTransformationHelper.GetValidAccessibleProdRegs<ProdRegsValue>(arguments);
            if (prodRegs.IsNullOrEmpty())
            {
                return false;
            }

            var validArguments = new TrimmerChangeArguments(arguments, prodRegs); // prodRegs are the valid ones

            var validStringProdRegs = validArguments.AccessibleProdRegs.OfType<StringProdRegs>().ToArray();
            if (validStringProdRegs.Length < 1 || validStringProdRegs.Length > 2)
            {
                throw new System.ArgumentException("Unexpected number of available ProdRegs");
            }

            var value = validArguments.TrimmerChangeAction.Value;
            bool changed = false;
            if (validStringProdRegs.Length == 1)
            {
                // A single register that is not both sided and on one instrument falls through to
                // the program-slot check and the general loop.
                if (validArguments.TrimmerDefinition.Side.HasValue && validArguments.HasOneInstrument())
                {
                    changed = validStringProdRegs[0].Value != value;
                    validStringProdRegs[0].Value = value;
                    return changed;
                }
            }
            
            if (!validArguments.TrimmerDefinition.ProgramSlot.HasValue)
            {
                throw new System.ArgumentException("Program slot is not defined. Not executed. Value: " + value);
            }

            foreach (var prodReg in validStringProdRegs)
            {
                if (prodReg != null)
                {
                    // |= accumulates over all registers, so the result is true if any changed, and
                    // each register gets the value either way.
                    changed |= prodReg.Value != value;
                    prodReg.Value = value;
                }
            }

            return changed;
        }
    }
}
