using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Gets a value indicating if a setting is restricted from changing by the BinauralTinnitusVolumeControlRestriction prodreg.
    /// It is only restricted in bilateral configurations including Broadcasting pairs.
    /// </summary>
    [Serializable]
    public class BinauralTinnitusVolumeControlRestriction : TrimmerRestriction
    {
        private const string TinnitusLocalVolumeControlEnablePath = "SystemPart=HearingInstrument\\Side=*\\ProgramId=P1\\Unit=TinnitusLocalVolumeControl\\Name=TinnitusLocalVolumeControlEnable";

        private static readonly HiProdRegsLocator localTinnitusVolumeControlLocator = HiProdRegsLocator.Parse(TinnitusLocalVolumeControlEnablePath);

        /// <summary>
        /// { get; }
        /// </summary>
        public override string[] InvalidateWhenProdRegsChanges
        {
            get
            {
                return new[]
                {
                    // 1. Needed to update contextual visibility.
                    TinnitusLocalVolumeControlEnablePath
                };
            }
        }

        /// <summary>
        /// Checks whether the given value is read-only
        /// </summary>
        /// <param name="arguments">Arguments instance</param>
        /// <returns>True if read-only, false otherwise.</returns>
        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            // As in the other binaural restrictions, every constraint except NoWLWithBroadcasting
            // makes the setting read-only.
            var hardwareConst = LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs);

            if (hardwareConst != BinauralHardwareConstraint.NoWLWithBroadcasting)
            {
                return true;
            }

            var locator = localTinnitusVolumeControlLocator;

            // Every path inside the loop returns, so only the first strict side is evaluated. The
            // final return true is reached only when there are no strict sides.
            foreach (var side in arguments.InstrumentSelection.StrictSides())
            {
                var instr = arguments.InstrumentSelection.Value(side).InstrumentKey;
                var opposite = side.Flip();
                var opposInstr = arguments.InstrumentSelection.Value(opposite).InstrumentKey;

                // When this side has no local control, the result depends only on the opposite
                // instrument's controls.
                if (!instr.HasLocalControl())
                    return (!opposInstr.HasLocalControl() || opposInstr.HasWheelWithStopPoints() || opposInstr.HasSinglePushButton());
                else if (instr.HasWheelWithStopPoints())
                {
                    if (opposInstr.HasWheelWithStopPoints() || opposInstr.HasSinglePushButton())
                        return true;
                    else if (opposInstr.HasDoublePushButton() || opposInstr.HasWheel())
                    {
                        // Read-Only when the local tinnitus volume control on this side is enabled.
                        locator = locator.CloneWithSide(side);
                        // The locator has a wildcard side and a fixed program P1, so the side is
                        // set to the current side before the lookup.
                        bool locEnabled = ((ProdRegsUtil.Find(arguments.ProdRegs, locator)as StringProdRegs)!).Value == "Enable";
                        if (locEnabled)
                            return true;
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the restriction applies to the given setting.
        /// </summary>
        /// <param name="arguments">The arguments to the restriction.</param>
        /// <returns>True if the restriction is applicable; otherwise, false.</returns>
        public override bool Applicable(RestrictionArguments arguments)
        {
            // WLWithMasterDisabled applies only when tinnitus treatment is NotAvailable on every
            // side.
            var binauralHardwareConstraintType = LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs);
            switch (binauralHardwareConstraintType)
            {
                case BinauralHardwareConstraint.NoWL:
                    return true;
                case BinauralHardwareConstraint.WLWithMasterDisabled:
                    var res = true;
                    foreach (var side in arguments.InstrumentSelection.StrictSides())
                    {
                        res &= arguments.QueryVariabilityModel
                            .GetVariants(arguments.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration(), "FVM.TinnitusTreatment")
                            .Single() == "FVM.TinnitusTreatment.NotAvailable";
                    }
                    return res;
                default:
                    return false;
            }
        }
    }
}
