/*
 * Resolves named legalizer constants for a given band count. A matching value from the
 * IFittingBandDependantConstants export for that band count takes precedence. Otherwise the fixed
 * band-independent table is used, and failing both, default(T) is returned. The class itself is
 * exported as a singleton.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    [ExportAttribute(new[] { typeof(ILegalizerConstants) }, IsSingleton = true)]
    internal class LegalizerConstants : ILegalizerConstants
    {
        // Values are stored boxed, so the requested T must match the stored type exactly. For
        // example, asking for "MaxGainDev" as int throws InvalidCastException, because it holds a
        // double.
        private readonly Dictionary<string, object> constants = new Dictionary<string, object>();
        private readonly IEnumerable<IFittingBandDependantConstants> fittingBandDependentConstants;

        [ImportingConstructor]
        public LegalizerConstants(IEnumerable<IFittingBandDependantConstants> fittingBandDependentConstants)
        {
            this.fittingBandDependentConstants = fittingBandDependentConstants;

            constants.Add("MaxGainDev", 50.0);
            constants.Add("CR_MIN", new double[] { 1, 1, 1 });
            constants.Add("CR_MAX", new double[] { 4, 4, 4 });
        }

        // An unknown name yields default(T), which is null for arrays and 0 for double. A band
        // count with no registered export throws LegalizerException, even for names stored only in
        // the fixed table.
        public T GetConstant<T>(string constantName, int numberOfFittingBands)
        {
            if (TryGetFittingBandDependentConstant(constantName, numberOfFittingBands, out T value))
            {
                return value;
            }

            if (constants.TryGetValue(constantName, out object constant))
            {
                return (T)constant;
            }

            return default(T);
        }

        private bool TryGetFittingBandDependentConstant<T>(string constantName, int numberOfFittingBands, out T value)
        {
            // The first export whose FittingBands equals the requested count is used; the exports
            // defined here cover 16 and 24.
            var selector = fittingBandDependentConstants.FirstOrDefault(c => c.FittingBands == numberOfFittingBands);
            if (selector == null)
            {
                throw new LegalizerException("Not found Fitting Band Dependent Constant for the given frequencies.");
            }

            if (selector.TryGetConstant(constantName, out T constant))
            {
                value = constant;
                return true;
            }

            value = default(T);
            return false;
        }
    }
}
