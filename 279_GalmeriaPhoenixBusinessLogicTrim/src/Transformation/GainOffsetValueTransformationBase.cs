/*
 * Base classes for trimmers that keep an integer position in a prodreg and shift the "Map" gain
 * matrix whenever that position moves. GetTrimmer reads the position through the subclass, shows
 * it as a string via ToTrimmerValue, and fills DisabledValues only for positions listed in
 * ProdRegValuesToTestForDisabling or for any step-based subclass. Execute validates the incoming
 * string, converts it with ToProdRegValue and changes nothing when the position is the same;
 * otherwise InternalModifyProdRegs rewrites the gains, stores the new position and then has the
 * helper recalculate the local volume-control limits. The step variant replaces the plain integer
 * conversion with a lookup in ProdRegsToTrimmerMap.
 */
using System.Globalization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Trimmer whose value is a whole-number position kept in a prodreg; changing the position moves
    /// the "Map" gains by the offset the subclass computes between the old and the new position.
    /// </summary>
    internal abstract class GainOffsetValueTransformationBase : ITrimmerTransformation, ILoggable
    {
        /// <summary>
        /// Protected so subclasses can query constants as well; in the shown code it only feeds the
        /// lazy knee-point lookup.
        /// </summary>
        protected readonly IQueryConstantsModel constantsModel;

        protected GainOffsetValueTransformationBase(IQueryConstantsModel constantsModel, IGainOffsetTransformationHelper gainOffsetTransformationHelper, ILogging logging)
        {
            this.constantsModel = constantsModel;
            GainOffsetTransformationHelper = gainOffsetTransformationHelper;
            Logging = logging;
        }

        public abstract string Name { get; }

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public ILogging Logging { get; private set; }

        protected IGainOffsetTransformationHelper GainOffsetTransformationHelper { get; }

        /// <summary>
        /// Positions for which the disabled neighbours are worked out; none by default.
        /// </summary>
        protected virtual IEnumerable<int> ProdRegValuesToTestForDisabling => Enumerable.Empty<int>();

        /// <summary>
        /// Gets the current Map matrix and both positions and returns the matrix to store;
        /// InternalModifyProdRegs always passes true for updateGainsBlocked.
        /// </summary>
        protected abstract double[][] ComputeNewGains(double[][] inputGains, TrimmerTransformationArguments arguments, int currentProdRegsIndex, int newProdRegsIndex, bool updateGainsBlocked);

        protected abstract int GetProdRegOffsetValue(TrimmerTransformationArguments arguments);

        protected abstract void SetProdRegOffsetValue(TrimmerChangeArguments arguments, int value);

        /// <summary>
        /// Values that would change nothing from the current position; null or empty when none.
        /// </summary>
        protected virtual string[] DisabledValues(TrimmerTransformationArguments arguments, int currentValue, string[] possibleValues, Lazy<double[][]> kneePointLevelsConstant)
        {
            return null;
        }

        protected virtual bool IsEnabled(string rationaleName)
        {
            return true;
        }

        protected virtual string ToTrimmerValue(int prodRegValue)
        {
            return prodRegValue.ToString(CultureInfo.InvariantCulture);
        }

        protected virtual int ToProdRegValue(string trimmerValue)
        {
            return int.Parse(trimmerValue, CultureInfo.InvariantCulture);
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // ProgramSetup may be absent, so IsEnabled can receive null; the base IsEnabled
            // returns true, so only an override can hide the trimmer, and a hidden trimmer is
            // returned without reading any prodreg.
            if (!IsEnabled(arguments.TrimmerDefinition.ProgramSetup?.RationaleName))
            {
                return arguments.CreateEmptyTrimmer();
            }

            int current = GetProdRegOffsetValue(arguments);
            TrimmerState state = arguments.CreateDefaultStringTrimmer(ToTrimmerValue(current));
            // The type test makes every step-based subclass compute disabled values at every
            // position, whatever ProdRegValuesToTestForDisabling holds.
            if (ProdRegValuesToTestForDisabling.Contains(current) || this is GainOffsetStepTransformationBase)
            {
                // The knee-point levels are passed lazily, so the constant is queried only if an
                // override of DisabledValues reads it.
                string[] disabled = DisabledValues(arguments, current, state.TrimmerValue.PossibleValues, CreateKneePointLevelsConstant(arguments));
                // A null result becomes an empty array, so the returned state never carries null
                // disabled values.
                state.TrimmerValue.DisabledValues = disabled ?? Array.Empty<string>();
            }

            return state;
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            // An invalid value throws before any prodreg is read, so nothing is changed.
            if (!arguments.ValidateValue(arguments.TrimmerChangeAction.Value, out var message))
            {
                throw new InvalidValueForTrimmerException(message);
            }

            int current = GetProdRegOffsetValue(arguments);
            int newValue = ToProdRegValue(arguments.TrimmerChangeAction.Value);
            // Choosing the shown position again, e.g. "1" while the prodreg holds 1, returns false
            // and leaves the gains untouched.
            if (current == newValue)
            {
                return false;
            }

            InternalModifyProdRegs(arguments, current, newValue);
            return true;
        }

        /// <summary>
        /// Moves the gains from the current to the new position, stores the new position and
        /// recalculates the local volume control limits from the new gains.
        /// </summary>
        protected virtual void InternalModifyProdRegs(TrimmerChangeArguments arguments, int currentIndex, int newIndex)
        {
            // The trimmer's prodregs must include a matrix prodreg named "Map".
            var gain = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
            // Order matters: the gains are shifted from the old position before the position
            // prodreg is overwritten, and the limits are recalculated only after the new gains are
            // in place.
            gain.Value = ComputeNewGains(gain.Value, arguments, currentIndex, newIndex, true);
            SetProdRegOffsetValue(arguments, newIndex);
            GainOffsetTransformationHelper.RecalculateMinMaxVolumeControlLocalLimits(arguments, gain);
        }

        protected Lazy<double[][]> CreateKneePointLevelsConstant(TrimmerTransformationArguments arguments)
        {
            var hipcConfiguration = arguments.TrimmerDefinition.HiKey;
            // The HiKey is read now and captured; the constant query with the two names in this
            // order runs only on the first access to Value.
            return new Lazy<double[][]>(() => constantsModel.GetFirstExistingConstant<double[][]>(hipcConfiguration, "CCP.PR_KPLevels", "FSPlatform.PR_KPLevels"));
        }
    }

    /// <summary>
    /// Gain offset trimmer with a fixed set of steps; a step's trimmer value is taken from
    /// <see cref="ProdRegsToTrimmerMap"/>.
    /// </summary>
    internal abstract class GainOffsetStepTransformationBase : GainOffsetValueTransformationBase
    {
        protected GainOffsetStepTransformationBase(IQueryConstantsModel constantsModel, IGainOffsetTransformationHelper gainOffsetTransformationHelper, ILogging logging)
            : base(constantsModel, gainOffsetTransformationHelper, logging)
        {
        }

        /// <summary>
        /// Range(-2, 5) yields -2, -1, 0, 1, 2, each mapped to its invariant string ("-2" to "2");
        /// a stored position outside this map makes ToTrimmerValue throw KeyNotFoundException.
        /// </summary>
        protected virtual IReadOnlyDictionary<int, string> ProdRegsToTrimmerMap { get; } =
            Enumerable.Range(-2, 5).ToDictionary(step => step, step => step.ToString(CultureInfo.InvariantCulture));

        protected override string ToTrimmerValue(int prodRegValue)
        {
            return ProdRegsToTrimmerMap[prodRegValue];
        }

        protected override int ToProdRegValue(string trimmerValue)
        {
            // Single searches by value and throws if no entry or more than one entry has this
            // string, so an overriding map must keep its trimmer strings distinct; e.g. "-1" gives
            // -1.
            return ProdRegsToTrimmerMap.Single(step => step.Value == trimmerValue).Key;
        }
    }
}
