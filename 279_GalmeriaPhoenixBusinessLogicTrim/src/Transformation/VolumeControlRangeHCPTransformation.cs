/*
 * Edits the HCP volume control range held in the "VolumeControlMinLimitHCP" and
 * "VolumeControlMaxLimitHCP" double registers, exposed as a one-row matrix trimmer of [min, max].
 * Each register may appear once or twice, and the GetBinauralMonauralValue overloads reduce the
 * copies to a single value, throwing when the count is outside 1 to 2 or the copies disagree.
 * GetTrimmer scales the stored values and limits by a step size derived from the "Type" register.
 * Execute combines the request with the stored range through the overridable
 * CalculateNewVolumeRange, rejects results outside the type's HCP limits, then writes all copies
 * and updates related registers.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using DoubleComparer = Galmeria.Phoenix.DoubleComparer;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class VolumeControlRangeHCPTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation
    {
        private readonly IVolumeControlLimitCalculator volumeControlLimitCalculator;
        private readonly IGainLegalizer gainLegalizer;

        /// <summary>
        /// Used by the double overload of GetBinauralMonauralValue to decide whether two register
        /// copies agree.
        /// </summary>
        private readonly DoubleComparer doubleComparer = new DoubleComparer(3); // Three decimals

        [ImportingConstructor]
        public VolumeControlRangeHCPTransformation(IQueryVariabilityModel fvmModel,
            IVolumeControlLimitCalculator volumeControlLimitCalculator,
            IGainLegalizer gainLegalizer,
            [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer = null)
            : base(fvmModel, legalizer)
        {
            this.volumeControlLimitCalculator = volumeControlLimitCalculator;
            this.gainLegalizer = gainLegalizer;
        }

        public virtual string Name => nameof(VolumeControlRangeHCPTransformation);
        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public bool Execute(TrimmerChangeArguments arguments)
        {
            // The delta's first row is read as [min, max], and the int casts truncate both toward
            // zero, so 2.7 becomes 2 and -1.5 becomes -1.
            double minVol = arguments.MatrixTrimmerChangeAction.Delta[0][0];
            double maxVol = arguments.MatrixTrimmerChangeAction.Delta[0][1];
            var volumeRangeFromArguments = new VolumeRange((int)minVol, (int)maxVol);

            var typeProdRegs = arguments.ReadOnlyProdRegs
                .Where(item => item.Name == "Type")
                .OfType<StringProdRegs>()
                .ToArray();
            var minVolumeHCPProdRegs = arguments.AccessibleProdRegs
                .Where(item => item.Name == "VolumeControlMinLimitHCP")
                .OfType<DoubleProdRegs>()
                .ToArray();
            var maxVolumeHCPProdRegs = arguments.AccessibleProdRegs
                .Where(item => item.Name == "VolumeControlMaxLimitHCP")
                .OfType<DoubleProdRegs>()
                .ToArray();

            // Throws ArgumentException when the Type, min or max registers are missing, number
            // more than two, or come as two disagreeing copies.
            var binauralMonauralValue = GetBinauralMonauralValue(typeProdRegs.ToArray());

            var minVolumeHCP = GetBinauralMonauralValue(minVolumeHCPProdRegs.ToArray());
            var maxVolumeHCP = GetBinauralMonauralValue(maxVolumeHCPProdRegs.ToArray());

            // Reached only when the Type registers agree but their value is null.
            if (binauralMonauralValue == null)
            {
                throw new ArgumentException("Invalid arguments", nameof(arguments));
            }
            
            VolumeRange currentValueRange = new VolumeRange(minVolumeHCP, maxVolumeHCP);

            // Example: a stored range of (-4, 6) with deltas of (-2, 1) gives (-6, 7) in this
            // class.
            VolumeRange newRange = CalculateNewVolumeRange(currentValueRange, volumeRangeFromArguments);

            var lowestPossibleHCP =
                VolumeControlLimitHelper.GetHcpHighestPossibleLimit(binauralMonauralValue);
            var highestPossibleHCP =
                VolumeControlLimitHelper.GetHcpLowestPossibleLimit(binauralMonauralValue);

            // The range is accepted only if the new minimum is not below GetHcpLowestPossibleLimit
            // and the new maximum is not above GetHcpHighestPossibleLimit for the type; otherwise
            // nothing is written and false is returned.
            if (newRange.MinVolume < highestPossibleHCP || newRange.MaxVolume > lowestPossibleHCP)
            {
                return false;
            }

            // Every copy of each register receives the same value, so later reads pass the
            // equality check in GetBinauralMonauralValue.
            minVolumeHCPProdRegs.ForEach(p => p.Value = newRange.MinVolume);
            maxVolumeHCPProdRegs.ForEach(p => p.Value = newRange.MaxVolume);
            // Called last, after both limits hold the new range, with the calculator and gain
            // legalizer this instance was built with.
            VolumeControlLimitHelper.SetRelatedProdRegs(arguments, volumeControlLimitCalculator,
                gainLegalizer);
            return true;
        }

        /// <summary>
        /// Stored values are raw units, and every displayed number is multiplied by the type's step
        /// size; for example, a step of 0.5 and a stored range of (-4, 6) show as (-2, 3).
        /// </summary>
        public virtual TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var valueRange = GetVolumeRange(arguments);
            var typeProdRegs = arguments.ReadOnlyProdRegs
                .Where(item => item.Name == "Type")
                .OfType<StringProdRegs>();

            var binauralMonauralValue = GetBinauralMonauralValue(typeProdRegs.ToArray());

            if (binauralMonauralValue == null)
            {
                throw new ArgumentException("Violation of input assumptions");
            }

            double stepSize = VolumeControlLimitHelper.GetStepSize(binauralMonauralValue);


            // Read by column, the min column is bounded by the scaled lowest HCP limit and 0, and
            // the max column is bounded by 0 and the scaled highest HCP limit.
            MatrixTrimmer matrixTrimmer = new MatrixTrimmer
            {
                IsReadOnly = arguments.TrimmerDefinition.Trimmer.IsReadOnly,
                MinDelta = stepSize,
                MinLimit = new double[][]
                {
                    new double[]
                    {
                        VolumeControlLimitHelper.GetHcpLowestPossibleLimit(binauralMonauralValue) * stepSize, 0
                }
                },
                MaxLimit = new double[][]
                {
                    new double[]
                    {
                        0, VolumeControlLimitHelper.GetHcpHighestPossibleLimit(binauralMonauralValue) * stepSize
                    }
                },
                Value = new double[][]
                {
                    new[]
                    {
                    valueRange.MinVolume*stepSize,
                    valueRange.MaxVolume*stepSize
                    }
                }
            };
            return new TrimmerState
            {
                MatrixTrimmerValue = matrixTrimmer
            };
        }

        /// <summary>
        /// Adds each delta to the stored bound and rounds to a whole number with midpoints away
        /// from zero, so 2.5 + 1 gives 4 and -2.5 - 1 gives -4.
        /// </summary>
        protected virtual VolumeRange CalculateNewVolumeRange(VolumeRange currentRange,
            VolumeRange volumeRangeFromArguments)
        {

            var newValues = new double[2];
            newValues[0] = Math.Round((currentRange).MinVolume + volumeRangeFromArguments.MinVolume,
                MidpointRounding.AwayFromZero);
            newValues[1] = Math.Round((currentRange).MaxVolume + volumeRangeFromArguments.MaxVolume,
                MidpointRounding.AwayFromZero);

            return new VolumeRange(newValues[0], newValues[1]);
        }

        /// <summary>
        /// Reads both HCP limit registers through the double overload, so missing, surplus or
        /// disagreeing copies throw ArgumentException before a range is built.
        /// </summary>
        protected VolumeRange GetVolumeRange(TrimmerTransformationArguments arguments)
        {
            var hcpMinProdRegs = arguments.AccessibleProdRegs
                .Where(item => item.Name == "VolumeControlMinLimitHCP")
                .OfType<DoubleProdRegs>();
            var hcpMaxProdRegs = arguments.AccessibleProdRegs
                .Where(item => item.Name == "VolumeControlMaxLimitHCP")
                .OfType<DoubleProdRegs>();
            double? minVolumeHCP = GetBinauralMonauralValue(hcpMinProdRegs.ToArray());
            double? maxVolumeHCP = GetBinauralMonauralValue(hcpMaxProdRegs.ToArray());
            if (!minVolumeHCP.HasValue || !maxVolumeHCP.HasValue)
            {
                throw new ArgumentException("Violation of input assumptions");
            }

            VolumeRange valueRange = new VolumeRange(minVolumeHCP.Value, maxVolumeHCP.Value);
            return valueRange;
        }

        /// <summary>
        /// Accepts one or two registers; with two, the string values must be exactly equal under
        /// ordinal string comparison, and the first register's value is returned.
        /// </summary>
        protected string GetBinauralMonauralValue(StringProdRegs[] prodRegs)
        {
            if (prodRegs.Length == 0 || prodRegs.Length > 2)
            {
                throw new ArgumentException(
                    $"Expected to get 1 or 2 ProdRegs, but got {prodRegs.Length}: {string.Join(", ", prodRegs.Select(pr => pr.Locator))}");
            }

            if (prodRegs.Length == 2 && prodRegs[0].Value != prodRegs[1].Value)
            {
                throw new ArgumentException(
                    $"Expected to get ProdRegs of equal values, but got: {prodRegs[0].Locator} = {prodRegs[0].Value}; {prodRegs[1].Locator} = {prodRegs[1].Value}");
            }

            return prodRegs[0].Value;
        }

        /// <summary>
        /// Same rules as the string overload, except that two values count as equal when the
        /// three-decimal comparer says so; the first copy's value is returned.
        /// </summary>
        protected double GetBinauralMonauralValue(DoubleProdRegs[] prodRegs)
        {
            if (prodRegs.Length == 0 || prodRegs.Length > 2)
            {
                throw new ArgumentException(
                    $"Expected to get 1 or 2 ProdRegs, but got {prodRegs.Length}: {string.Join(", ", prodRegs.Select(pr => pr.Locator))}");
            }

            if (prodRegs.Length == 2 && !doubleComparer.Equals(prodRegs[0].Value, prodRegs[1].Value))
            {
                throw new ArgumentException(
                    $"Expected to get ProdRegs of equal values, but got: {prodRegs[0].Locator} = {prodRegs[0].Value}; {prodRegs[1].Locator} = {prodRegs[1].Value}");
            }

            return prodRegs[0].Value;
        }

        /// <summary>
        /// A plain [min, max] pair, used both for stored ranges and for requested deltas.
        /// </summary>
        protected struct VolumeRange
        {
            public double MinVolume;
            public double MaxVolume;

            public VolumeRange(double minVolumeHCP, double maxVolumeHCP)
            {
                MinVolume = minVolumeHCP;
                MaxVolume = maxVolumeHCP;
            }

            public double[] ToArray()
            {
                return new[] { MinVolume, MaxVolume };
            }
        }
    }
}
