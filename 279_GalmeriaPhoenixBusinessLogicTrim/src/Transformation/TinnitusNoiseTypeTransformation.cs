/*
 * Presents the noise type and signal modulation registers as one noise type trimmer, using the
 * TinnitusNames converters in both directions. GetTrimmer reads one value per register across the
 * applicable sides and folds them together. Execute decodes the requested trimmer value back into
 * the two register values and keeps a non-ocean modulation the registers already had. It writes
 * each register only when needed. Each register is handled with one or two sides, and index 0 is
 * the reference side.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

using static Galmeria.Phoenix.BusinessLogic.TinnitusNames;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    class TinnitusNoiseTypeTransformation : ITrimmerTransformation, ILoggable
    {
        /// <summary>
        /// This is set from an optional import, so it is null when no logger is supplied.
        /// </summary>
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public TinnitusNoiseTypeTransformation([Instance(IsOptional = true)] ILogging<TinnitusNoiseTypeTransformation> logging = null)
        {
            Logging = logging;
        }

        #region ITrimmerTransformation Members

        public string Name => "TinnitusNoiseTypeTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        #region Get
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var noiseType = arguments.GetProdRegsForApplicableSides<StringProdRegs>(NoiseTypeProdRegsName);
            var modulation = arguments.GetProdRegsForApplicableSides<StringProdRegs>(SignalModulationProdRegsName);
            // Shaped noise stored with Ocean modulation, or an unknown noise type, makes the
            // converter throw here.
            var trimmerValue = ConvertToNoiseTypeTrimmer(noiseType.GetUniqueValue(), modulation.GetUniqueValue());

            return arguments.CreateDefaultStringTrimmer(trimmerValue);
        }
        #endregion // Get

        #region Execute
        public bool Execute(TrimmerChangeArguments arguments)
        {
            // Get old noise and modulation prodRegs
            var noisePRs = arguments.GetProdRegsForApplicableSides<StringProdRegs>(NoiseTypeProdRegsName).ToArray();
            var modulationPRs = arguments.GetProdRegsForApplicableSides<StringProdRegs>(SignalModulationProdRegsName).ToArray();
            // Exactly two entries count as binaural, and an empty array makes the index reads
            // below throw IndexOutOfRangeException.
            var isNoisePRBinaural = noisePRs.Length == 2;
            // Ends up true when no noise write is needed. It starts true for one side or for two
            // equal sides, and the and-assignment below keeps it true only when side 0 already
            // holds the new value. Sides that disagree always force a write to both.
            var hasNoisePRChanged = !isNoisePRBinaural || noisePRs[0].Value == noisePRs[1].Value;
            // The modulation on side 0 stands in as the previous modulation of all sides when
            // decoding.
            var prevModulation = modulationPRs[0].Value;
            var isModulationPRBinaural = modulationPRs.Length == 2;
            var hasModulationPRChanged = !isModulationPRBinaural || prevModulation == modulationPRs[1].Value;

            // Decode noise type trimmer into noise and modulation prodRegs
            var values = DecodeNoiseTypeTrimmer(prevModulation, arguments.TrimmerChangeAction.Value);
            var newNoisePR = values[0];
            var newModulationPR = values[1];

            // Check if noise prodRegs have changed
            hasNoisePRChanged &= noisePRs[0].Value.Equals(newNoisePR);

            // Check if modulation prodRegs have changed
            hasModulationPRChanged &= modulationPRs[0].Value.Equals(newModulationPR);

            // Example: two sides both "White" with modulation "Off" and requested trimmer "White"
            // leave both flags true, so nothing is written and false is returned.
            if (hasNoisePRChanged && hasModulationPRChanged) // Nothing changed
            {
                return false;
            }

            // Both sides get the same noise value, which also brings sides that disagreed back
            // into line.
            if (!hasNoisePRChanged) // Set new noise prodRegs
            {
                noisePRs[0].Value = newNoisePR;

                if (isNoisePRBinaural)
                {
                    noisePRs[1].Value = newNoisePR;
                }
            }

            // The modulation registers are written the same way, with one value for both sides.
            if (!hasModulationPRChanged) // Set new modulation prodRegs
            {
                modulationPRs[0].Value = newModulationPR;

                if (isModulationPRBinaural)
                {
                    modulationPRs[1].Value = newModulationPR;
                }
            }

            // True means at least one register had to be written.
            return true;
        }

        /// <summary>
        /// Picks the modulation to store. It uses Ocean for an Ocean-based trimmer value, "Off"
        /// when leaving Ocean for a plain noise type, and otherwise the previous modulation
        /// unchanged. For example, previous "Ocean" with trimmer "Pink" gives {"Pink", "Off"}, and
        /// previous "Off" with "Ocean3" gives {"Red", "Ocean"}. An unknown trimmer value throws
        /// before any register is touched.
        /// </summary>
        private static string[] DecodeNoiseTypeTrimmer(string oldModulation, string noiseTypeTrimmer)
        {
            ConvertToNoiseTypeProdRegs(noiseTypeTrimmer, out var noise, out var isModulationOcean);
            string modulation;
            if (isModulationOcean)
            {
                modulation = OceanSignalModulation;
            }
            else if (oldModulation == OceanSignalModulation)
            {
                modulation = OffSignalModulation;
            }
            else
            {
                modulation = oldModulation;
            }

            return new[]
            {
                noise, modulation
            };
        }
        #endregion // Execute

        #endregion // ITrimmerTransformation Members
    }
}
