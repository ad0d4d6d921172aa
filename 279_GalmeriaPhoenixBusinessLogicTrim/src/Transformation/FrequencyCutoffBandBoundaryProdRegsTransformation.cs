/*
 * Produces a read-only matrix trimmer holding the lower and upper frequency of the cutoff band.
 * GetTrimmer reads the string prod regs "Active", "FrequencyCutoffActive" and
 * "FrequencyCutoffThreshold". If any of them is missing or empty, or the threshold is not numeric,
 * it logs an error and returns an empty TrimmerState. The matrix is filled only when Active is
 * "Off" and FrequencyCutoffActive is "On". The lower bound is looked up through
 * CutoffThresholdHelper's index map, and the upper bound is the last center frequency. Execute
 * always throws, because the trimmer cannot be changed.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;
using static System.FormattableString;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Transforms FrequencyCutoffBand Boundary Trimmer through ProdRegs 
    /// </summary>
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
#pragma warning disable CA1001 // Do not declare types that create disposable members
    internal class FrequencyCutoffBandBoundaryProdRegsTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
#pragma warning restore CA1001 // Do not declare types that create disposable members
    {
        [ImportingConstructor]
        public FrequencyCutoffBandBoundaryProdRegsTransformation(IQueryVariabilityModel fvmModel, Lazy<ILegalizerEngine> legalizer, [Instance(IsOptional = true)] ILogging<FrequencyCutoffBandBoundaryProdRegsTransformation> logging = null)
            : base(fvmModel, legalizer)
        {
            this.Logging = logging;
        }

        /// <summary>
        /// Gets logging interface.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <inheritdoc/>
        public string Name => nameof(FrequencyCutoffBandBoundaryProdRegsTransformation);

        /// <inheritdoc/>
        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        /// <inheritdoc/>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            TrimmerState state = new TrimmerState();

            // The cast yields null when the reg has another type, so the null-conditional check
            // below treats a wrong type the same as a missing reg.
            var prodReg = arguments.AccessibleProdRegs.FirstOrDefault(p => p.Name.Equals("Active")) as StringProdRegs;
            if (String.IsNullOrEmpty(prodReg?.Value))
            {
                this.Logging.Error(Invariant($"{nameof(FrequencyCutoffBandBoundaryProdRegsTransformation)}: ProdReg 'Active' is not available."));
                return state;
            }

            var prodRegActive = arguments.AccessibleProdRegs.FirstOrDefault(p => p.Name.Equals("FrequencyCutoffActive")) as StringProdRegs;
            if (String.IsNullOrEmpty(prodRegActive?.Value))
            {
                this.Logging.Error(Invariant($"{nameof(FrequencyCutoffBandBoundaryProdRegsTransformation)}: ProdReg '{"FrequencyCutoffActive"}' is not available."));
                return state;
            }

            var prodRegThreshold = arguments.AccessibleProdRegs.FirstOrDefault(p => p.Name.Equals("FrequencyCutoffThreshold")) as StringProdRegs;
            if (String.IsNullOrEmpty(prodRegThreshold?.Value))
            {
                this.Logging.Error(Invariant($"{nameof(FrequencyCutoffBandBoundaryProdRegsTransformation)}: ProdReg '{"FrequencyCutoffThreshold"}' is not available."));
                return state;
            }
            // The threshold text is parsed with the current culture's number format.
            if (!double.TryParse(prodRegThreshold.Value, out var threshold))
            {
                this.Logging.Error(Invariant($"{nameof(FrequencyCutoffBandBoundaryProdRegsTransformation)}: ProdReg '{"FrequencyCutoffThreshold"}' is not type of double."));
                return state;
            }
            // Both comparisons are exact and case-sensitive; any other combination returns the
            // state without a matrix value.
            if (prodReg.Value.Equals("Off") && prodRegActive.Value.Equals("On"))
            {
                var frequencies = arguments.TrimmerDefinition.MatrixConfig.Frequencies;
                var bounds = this.GetFrequencyBounds(threshold, frequencies);
                // The result is two rows of one column each: bounds [a, b] become {{a}, {b}}.
                state.MatrixTrimmerValue = new MatrixTrimmer()
                {
                    Value = new[] { new[] { bounds[0] }, new[] { bounds[1] } },
                    IsReadOnly = arguments.TrimmerDefinition.Trimmer.IsReadOnly,
                    Locator = arguments.TrimmerLocator.Clone()
                };
            }
            return state;
        }

        /// <inheritdoc/>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            // No change path exists, so change actions must never be routed to this trimmer.
            throw new NotSupportedException(Invariant($"{nameof(FrequencyCutoffBandBoundaryProdRegsTransformation)} is for a READONLY trimmer."));
        }

        /// <summary>
        /// Return Min max frequency from tuple of two index of Frequencies Array after comparing CutOffValue.
        /// </summary>
        private double[] GetFrequencyBounds(double frequencyCutoffValue, double[] centerFrequencies)
        {
            var bounds = new double[2];
            // The map is keyed first by the number of center frequencies and then by the exact
            // threshold value. For example, with five frequencies and a mapped index of 2, the
            // bounds are frequencies[2] and frequencies[4].
            var index = CutoffThresholdHelper.FrequencyToIndexMap[centerFrequencies.Length][frequencyCutoffValue] ;
            bounds[0] = centerFrequencies[index];
            // The upper bound is always the highest-index center frequency, whatever the
            // threshold.
            bounds[1] = centerFrequencies[centerFrequencies.Length-1];
            return bounds;
        }
    }
}
