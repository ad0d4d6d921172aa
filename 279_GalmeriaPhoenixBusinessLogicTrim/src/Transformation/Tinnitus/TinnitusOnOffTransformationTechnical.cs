/*
 * Sets and reads the signal generator on/off value for the located program slot. Execute writes
 * the new value to each "SignalGeneratorOn" prod reg of that program. If the other side's
 * instrument has local control, Execute then copies the master side's tinnitus local volume
 * control state onto it. GetTrimmer reports the unique value of the same prod regs.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Tinnitus
{
    [Export(new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class TinnitusOnOffTransformationTechnical : ITrimmerTransformation
    {
        private readonly ITinnitusLocalVolumeControlHelperFactory tinnitusLocalVolumeControlHelperFactory;

        public string Name => "TinnitusOnOffTransformationTechnical";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        [ImportingConstructor]
        public TinnitusOnOffTransformationTechnical(ITinnitusLocalVolumeControlHelperFactory factory)
        {
            tinnitusLocalVolumeControlHelperFactory = factory;
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            var modified = false;

            var signalGeneratorMonauralOn = arguments.TrimmerChangeAction.Value;

            // Computed before the loop writes anything, so the master is the side whose side-level
            // "SignalGeneratorOn" already held the new value.
            var masterSide = GetMasterSide(arguments, signalGeneratorMonauralOn);

            var slaveSide = masterSide.Flip();

            // ProgramSlot.Value throws when the locator has no slot. modified turns true as soon
            // as any prod reg held a different value.
            foreach (var prodReg in arguments.GetProdRegs<StringProdRegs>("SignalGeneratorOn", program: arguments.TrimmerLocator.ProgramSlot.Value.ToProgramId()))
            {
                modified |= prodReg.Value != signalGeneratorMonauralOn;
                prodReg.Value = signalGeneratorMonauralOn;
            }

            if (arguments.InstrumentSelectionData.Value(slaveSide).InstrumentKey.HasLocalControl())
            {
                // Set before the helper is created from these arguments, so ReadOnlyProdRegs holds
                // the values written above.
                arguments.ReadOnlyProdRegs = arguments.AccessibleProdRegs;

                var localVolumeControlHelper = tinnitusLocalVolumeControlHelperFactory.Create(arguments);

                var tinnitusLocalVolumeControlState =
                    localVolumeControlHelper.IsTinnitusLocalVolumeControlEnabled(arguments, masterSide)
                        ? "Enable"
                        : "Disable";

                // The helper's own change flag is ORed in, so Execute reports a change from either
                // step.
                modified |= localVolumeControlHelper.SetTinnitusLocalVolumeControlState(arguments, slaveSide, tinnitusLocalVolumeControlState);
            }

            return modified;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // Reads the same program-filtered prod regs that Execute writes, across both sides.
            var value = ProdRegsUtil.GetUniqueValue(arguments.GetProdRegs<StringProdRegs>("SignalGeneratorOn", program: arguments.TrimmerLocator.ProgramSlot.Value.ToProgramId()));

            return arguments.CreateDefaultStringTrimmer(value);
        }

        // Single throws when neither side, or both sides, hold newValue.
        private static StrictSide GetMasterSide(TrimmerTransformationArguments arguments, string newValue)
        {
            return new[] { StrictSide.Left, StrictSide.Right }
                .Single(side =>
                    arguments.GetProdReg<StringProdRegs>("SignalGeneratorOn", side: side).Value == newValue);
        }
    }
}
