/*
 * Maps an integer "OverallLoudness" production register onto the gain matrix by shifting gains by
 * the difference between the old and new register values. The shift is done by a shared
 * gain-offset helper. DisabledValues asks that helper what gains a single step down or up would
 * produce and compares them with the stored "Map" matrix. A step that would leave every band
 * unchanged is reported as disabled. BandComparer supplies the row-by-row equality for that
 * comparison.
 */
using System.Diagnostics.CodeAnalysis;

using Syrora.MpConfig;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Registered as a singleton trimmer transformation that derives from the gain-offset base
    /// class and adds only the loudness-specific register access and disabling rules.
    /// </summary>
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    [SuppressMessage("Globalization", "CA1308:Normalize strings to uppercase", Justification = "A method changes case of string in arguments!")]
    [SuppressMessage("Critical Code Smell", "S4136:Method overloads should be grouped together", Justification = "Can't reposition constructor")]
    class OverallLoudnessTransformation : GainOffsetValueTransformationBase
    {
        public override string Name
        {
            get
            {
                return "OverallLoudnessTransformation";
            }
        }

        protected override double[][] ComputeNewGains(double[][] inputGains, TrimmerTransformationArguments arguments, int currentProdRegsIndex, int newProdRegsIndex, bool updateGainsBlocked)
        {
            // Every cell is shifted by the same amount, the distance between the two register
            // values; for example, current 2 and new 5 give an offset of 3.
            int offset = newProdRegsIndex - currentProdRegsIndex;

            if (!arguments.TrimmerDefinition.Side.HasValue)
            {
                throw new InvalidOperationException("Cannot compute gain if there is no instrument on the given side.");
            }

            ApplyGainsOffsetData data = new ApplyGainsOffsetData()
            {
                GainOffsetFunction = (__, _) => offset, // Function to inform a way to update the gain values,
                CanModifyGainsAtVeryLoudLevel = false, // Parameter to deactivate update of values above the Output Compression knee point
                UpdateGainsBlocked = updateGainsBlocked,
                InputGains = inputGains,
                Arguments = arguments
            };
            // Blocked gains are honoured according to the caller's flag.
            return GainOffsetTransformationHelper.ApplyGainsOffset(data);
        }

        protected override int GetProdRegOffsetValue(TrimmerTransformationArguments arguments)
        {
            var prodReg = arguments.GetProdReg<DoubleProdRegs>("OverallLoudness");
            // The cast truncates toward zero, so a stored 2.7 reads as 2 and -2.7 reads as -2.
            return (int)prodReg.Value;
        }

        protected override void SetProdRegOffsetValue(TrimmerChangeArguments arguments, int value)
        {
            var prodReg = arguments.GetProdReg<DoubleProdRegs>("OverallLoudness");
            prodReg.Value = value;
        }

        /// <summary>
        /// Count is 15 - (-15) + 1 = 31, so the candidates run from -15 to 15 inclusive.
        /// </summary>
        protected override IEnumerable<int> ProdRegValuesToTestForDisabling => Enumerable.Range(-15, (15 - (-15)) + 1);

        protected override string[] DisabledValues(TrimmerTransformationArguments arguments, int currentValue, string[] possibleValues, Lazy<double[][]> kneePointLevelsConstant)
        {
            // get current gains
            MatrixDoubleProdRegs oldGains = arguments.AccessibleProdRegs.SingleOrDefault(p => p.Name.Equals("Map")) as MatrixDoubleProdRegs;
            // These are the gains currently held in the device map; each candidate step is checked
            // against them unchanged.
            var newGains = oldGains.Value;
            // A step is disabled when applying it yields a matrix equal to the current one. The
            // reported value is absolute: with currentValue 4 and step +1 unchanged, "5" is
            // returned.
            return
                new[] { -1, 1 }  // Only consider -1 and 1 because we cannot have -2 as an answer
                .Where(newValue =>
                            GetExpectedGains(newGains, newValue, arguments).SequenceEqual(newGains, new BandComparer()))
                .Select(disabledValue => (disabledValue + currentValue).ToString())
                .ToArray();
        }

        [ImportingConstructor]
        public OverallLoudnessTransformation(
            IGainOffsetTransformationHelper gainOffsetTransformationHelper,
            IQueryConstantsModel constantsModel,
            [Instance(IsOptional = true)] ILogging<OverallLoudnessTransformation> logging = null
        ) : base(constantsModel, gainOffsetTransformationHelper, logging)
        {
        }

        /// <summary>
        /// newValue here is the relative step (-1 or 1), not an absolute register value.
        /// </summary>
        private double[][] GetExpectedGains(double[][] inputGains, int newValue, TrimmerTransformationArguments arguments)
        {
            if (!arguments.TrimmerDefinition.Side.HasValue)
            {
                throw new InvalidOperationException("Cannot compute gain if there is no instrument on the given side.");
            }
            var side = arguments.TrimmerDefinition.Side.Value;

            // Per band and frequency the offset is the step minus the blocked amount for this side
            // and program slot, or the plain step when no blocked data exists. A step fully
            // absorbed by a blocked amount yields an offset of zero.
            ApplyGainsOffsetData data = new ApplyGainsOffsetData()
            {
                GainOffsetFunction = (band, frequencyIndex) => (-arguments.TrimmerDefinition.GainsBlockedData?.Value(side)?.GetGainsBlocked(arguments.TrimmerDefinition.ProgramSlot, band, frequencyIndex) ?? 0d) + newValue, // Function to inform a way to update the gain values,
                CanModifyGainsAtVeryLoudLevel = false,
                UpdateGainsBlocked = false,
                InputGains = inputGains,
                Arguments = arguments
            };

            return GainOffsetTransformationHelper.ApplyGainsOffset(data);
        }
    }

    internal class BandComparer : IEqualityComparer<double[]>
    {
        /// <summary>
        /// Arrays are equal when both are null or when they hold the same values in order; one null
        /// and one non-null are unequal.
        /// </summary>
        public bool Equals(double[] x, double[] y)
        {
            if (x is not null && y is not null)
            {
                return x.SequenceEqual(y);
            }
            else
            {
                return x is null && y is null;
            }
        }

        public int GetHashCode([DisallowNull] double[] obj)
        {
            return obj.GetHashCode();
        }
    }
}
