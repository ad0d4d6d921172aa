using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Gets a value indicating if a setting is restricted from changing by the BinauralVolumeControl prodreg.
    /// It is only restricted in bilateral configurations that are not including WL.
    /// </summary>
    [Serializable]
    public class BinauralVolumeControlRestriction : TrimmerRestriction
    {
        /// <summary>
        /// { get; }
        /// </summary>
        public override string[] InvalidateWhenProdRegsChanges
        {
            get
            {
                return new[]
                {
                    LocalControlConfiguration.LocatorForInvalidatingResult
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
            // Read-only for every constraint except NoWLWithBroadcasting, and also read-only when
            // every instrument has a single push button only.
            var hardwareConst = LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs);

            if (hardwareConst != BinauralHardwareConstraint.NoWLWithBroadcasting)
            {
                return true;
            }

            bool allPushButtonOnly = arguments.InstrumentSelection.AsEnumerable().All(inst =>
                {
                    return inst.InstrumentKey.HasSinglePushButtonOnly();
                });

            if (allPushButtonOnly)
                return true;

            return false;
        }

        /// <summary>
        /// Checks if the restriction applies to the given setting.
        /// </summary>
        /// <param name="arguments">The arguments to the restriction.</param>
        /// <returns>True if the restriction is applicable; otherwise, false.</returns>
        public override bool Applicable(RestrictionArguments arguments)
        {
            var hardwareConst = LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs);

            if (hardwareConst == BinauralHardwareConstraint.NoWL)
            {
                return true;
            }

            // With broadcasting, a wheel with stop points on any instrument turns the restriction
            // off, and this is checked before the visibility checks.
            if (hardwareConst == BinauralHardwareConstraint.NoWLWithBroadcasting)
            {
                bool anyWheelWStopPoints = arguments.InstrumentSelection.AsEnumerable().Any(inst =>
                {
                    return inst.InstrumentKey.HasWheelWithStopPoints();
                });

                if (anyWheelWStopPoints)
                    return false;
            }

            // && binds tighter than ||, so the check for local VC off on both sides counts only
            // for NoWLWithBroadcasting.
            if (VolumeControlHelper.LocalVcNotVisibleBothSides(arguments.InstrumentSelection) ||
                hardwareConst == BinauralHardwareConstraint.NoWLWithBroadcasting && VolumeControlHelper.LocalVCOffBothSides(arguments.ProdRegs.HIProdRegs))
            {
                return true;
            }

            return false;
        }
    }
}
