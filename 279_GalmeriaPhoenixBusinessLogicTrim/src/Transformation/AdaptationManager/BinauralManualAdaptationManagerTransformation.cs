/*
 * Adapts the single-device manual adaptation manager transformation to binaural fittings by
 * splitting prod regs by side and delegating to one shared inner instance. When both sides are
 * selected, Execute runs the inner transformation on left then right and reports a change if
 * either side changed. GetTrimmer reads state from the left side only. Every returned state has
 * its locator rewritten to be side-neutral.
 */
using System.Linq;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.AdaptationManager
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    class BinauralManualAdaptationManagerTransformation : ITrimmerTransformation
    {
        public string Name => nameof(BinauralManualAdaptationManagerTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public bool Execute(TrimmerChangeArguments arguments)
        {
            // Both side subsets are built before either execution, so each is selected from the
            // prod regs as they were on entry.
            if (arguments.InstrumentSelectionData.HasBoth())
            {
                var leftProdRegs = arguments.AccessibleProdRegs.GetProdRegs<ProdRegsValue>(side: StrictSide.Left).ToList();
                var rightProdRegs = arguments.AccessibleProdRegs.GetProdRegs<ProdRegsValue>(side: StrictSide.Right).ToList();

                // Only left-side prod regs are passed in. Read-only prod regs are split the same
                // way when present and stay null otherwise.
                var leftArguments = new TrimmerChangeArguments(arguments, leftProdRegs)
                {
                    ReadOnlyProdRegs = arguments.ReadOnlyProdRegs?.GetProdRegs<ProdRegsValue>(side: StrictSide.Left).ToList()
                };

                var rightArguments = new TrimmerChangeArguments(arguments, rightProdRegs)
                {
                    ReadOnlyProdRegs = arguments.ReadOnlyProdRegs?.GetProdRegs<ProdRegsValue>(side: StrictSide.Right).ToList()
                };

                // Order is important and Legalizer engine have prod regs dependency on each other
                var leftModified = manualAdaptationManagerTransformation.Execute(leftArguments);
                // Both sides always run because each result is stored before the `||`. A change on
                // the left therefore cannot skip the right.
                var rightModified = manualAdaptationManagerTransformation.Execute(rightArguments);

                return leftModified || rightModified;
            }

            return manualAdaptationManagerTransformation.Execute(arguments);
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            if (arguments.InstrumentSelectionData.HasBoth())
            {
                // In binaural mode only the left side is read. The resulting state stands for both
                // sides.
                var leftProdRegs = arguments.AccessibleProdRegs.GetProdRegs<ProdRegsValue>(side: StrictSide.Left).ToList();
                
                var leftArguments = new TrimmerGetArguments(arguments, leftProdRegs)
                {
                    ReadOnlyProdRegs = arguments.ReadOnlyProdRegs?.GetProdRegs<ProdRegsValue>(side: StrictSide.Left).ToList()
                };

                var state = manualAdaptationManagerTransformation.GetTrimmer(leftArguments);

                return AdjustLocator(arguments, state);
            }

            var hiKeyState = manualAdaptationManagerTransformation.GetTrimmer(arguments);
            return AdjustLocator(arguments, hiKeyState);
        }

        private static TrimmerState AdjustLocator(TrimmerTransformationArguments arguments, TrimmerState state)
        {
            // Keeps the program slot and unit from the inner state. It takes the system part and
            // trimmer name from the definition and clears the side. Enum.Parse throws if
            // SystemPartScope is not a SystemPart member name.
            var trimmerLocator = new TrimmerLocator(
                (SystemPart)System.Enum.Parse(typeof(SystemPart), arguments.TrimmerDefinition.Trimmer.SystemPartScope),
                null, //strict sides
                state.TrimmerValue.Locator.ProgramSlot,
                state.TrimmerValue.Locator.Unit,
                arguments.TrimmerDefinition.Trimmer.TrimmerName);
            state.TrimmerValue.Locator = trimmerLocator;

            return state;
        }

        /// <summary>
        /// One instance is shared by every call and both sides, since the class is exported as a
        /// singleton.
        /// </summary>
        private readonly ITrimmerTransformation manualAdaptationManagerTransformation = new ManualAdaptationManagerTransformation(null);
    }
}
