/*
 * Copies per-program local volume control limits into the global ones for the edited locator's
 * side and program. When the locator lacks a program slot or side, it does this for every side and
 * program found among the accessible registers instead. When HIProdRegs.HasBoth() is true, it then
 * gives both sides of each program the same global limits: the larger of the two local maxima and
 * the smaller of the two local minima. The registers are changed in place, and the validation
 * returns the trimmers it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Validation that sets the global volume control limits from the local volume control limits.
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class ReserveGainValidation : ITrimmersValidation, ILoggable
    {
        /// <summary>
        /// Unit name shared by all four limit registers that are looked up below.
        /// </summary>
        private const string VolumeControlUnit = "VolumeControl";

        private const string VolumeControlMinLimitGlobal = "VolumeControlMinLimitGlobal";
        private const string VolumeControlMaxLimitGlobal = "VolumeControlMaxLimitGlobal";
        private const string VolumeControlMinLimitLocal = "VolumeControlMinLimitLocal";
        private const string VolumeControlMaxLimitLocal = "VolumeControlMaxLimitLocal";

        /// <summary>
        /// Logging is optional, and the property stays null when none is supplied.
        /// </summary>
        [ImportingConstructor]
        public ReserveGainValidation([Instance(IsOptional = true)] ILogging<ReserveGainValidation> logging = null)
        {
            Logging = logging;
        }

        public ILogging Logging
        {
            get;
            private set;
        }

        /// <inheritdoc/>
        public string Name
        {
            get
            {
                return "ReserveGainValidation";
            }
        }

        /// <inheritdoc/>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            TrimmerLocator hiLocator = null;

            object changeAction = arguments.ChangeAction;

            // Only these two action types carry a locator; any other change action leaves
            // hiLocator null and ends the validation.
            if (changeAction is MatrixTrimmerAction matrixTrimmerAction)
            {
                hiLocator = matrixTrimmerAction.Locator;
            }
            else if (changeAction is TrimmerAction trimmerAction)
            {
                hiLocator = trimmerAction.Locator;
            }

            if (hiLocator == null)
            {
                // Returns an empty result rather than the trimmers to validate, so no limit is
                // adjusted.
                this.Log().Error($"We can do reserve gain validation only if we have a hi element locator.");
                return Array.Empty<TrimmerLocator>();
            }

            VerifitHelper.UpdateVerifitTemporaryData(hiLocator, arguments.TemporaryData);

            StrictSide[] sides;
            ProgramId[] programIds;

            // A single register set can be targeted only when both slot and side are known.
            if (hiLocator.ProgramSlot.HasValue && hiLocator.Side.HasValue)
            {
                sides = new[] { hiLocator.Side.Value };
                programIds = new[] { ProdRegsUtil.ProgramSlotToProgramId(hiLocator.ProgramSlot.Value) };
            }
            else
            {
                // In the fallback, sides are every side present on an accessible register, and
                // programs are only those with a VolumeControlMaxLimitGlobal register that has a
                // program id. Two sides and two such programs give four side/program pairs in
                // AdjustLimits.
                sides = arguments.AccessibleProdRegs.Where(item => item.Locator.Side.HasValue).Select(item => item.Locator.Side.Value).Distinct().ToArray();
                programIds = arguments.AccessibleProdRegs.Where(item => item.Locator.Name.Equals(VolumeControlMaxLimitGlobal) && item.Locator.ProgramId.HasValue).Select(item => item.Locator.ProgramId.Value).Distinct().ToArray();
            }

            AdjustLimits(arguments, sides, programIds);

            // The input trimmers are returned unchanged; this validation alters register values
            // only.
            return arguments.TrimmersToValidate;
        }

        /// <summary>
        /// The per-side copy runs first, so the cross-side step below overwrites the globals with
        /// the combined value. In the reverse order, each side's own locals would end up in the
        /// globals.
        /// </summary>
        private void AdjustLimits(TrimmerValidateArguments arguments, StrictSide[] sides, ProgramId[] programs)
        {
            foreach (StrictSide side in sides)
            {
                foreach (ProgramId program in programs)
                {
                    AdjustGlobalLimitToLocalLimit(arguments, program, side);
                }
            }

            // The cross-side step reads both the Left and Right registers of each program, so it
            // runs only when both sides are present.
            if (arguments.ProdRegs.HIProdRegs.HasBoth())
            {
                foreach (ProgramId program in programs)
                {
                    ProcessGlobalVolumeControlLimit(arguments, program);
                }
            }
        }

        /// <summary>
        /// Applies the local VC Limits to the global VC Limits for the same side and the same program.
        /// </summary>
        private void AdjustGlobalLimitToLocalLimit(TrimmerValidateArguments arguments, ProgramId programIdOfPassedSlot, StrictSide side)
        {
            // The globals are assigned the locals directly: local min -10 and max 5 on a side
            // become global min -10 and max 5 there.
            DoubleProdRegs globalMin = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMinLimitGlobal, VolumeControlUnit, side, programIdOfPassedSlot);
            DoubleProdRegs globalMax = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMaxLimitGlobal, VolumeControlUnit, side, programIdOfPassedSlot);

            DoubleProdRegs programMin = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMinLimitLocal, VolumeControlUnit, side, programIdOfPassedSlot);
            DoubleProdRegs programMax = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMaxLimitLocal, VolumeControlUnit, side, programIdOfPassedSlot);

            globalMin.Value = programMin.Value;
            globalMax.Value = programMax.Value;
        }

        /// <summary>
        /// Applies the weakest local limits of both sides to the global limits of both sides.
        /// </summary>
        private void ProcessGlobalVolumeControlLimit(TrimmerValidateArguments arguments, ProgramId programIdOfPassedSlot)
        {

            DoubleProdRegs localMaxL = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMaxLimitLocal, VolumeControlUnit, StrictSide.Left, programIdOfPassedSlot);
            // Taking the larger maximum widens the shared range: a left local max of 6 and a right
            // of 4 set both global maxima to 6.
            double localValueToApply = Math.Max(ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMaxLimitLocal, VolumeControlUnit, StrictSide.Right, programIdOfPassedSlot).Value, localMaxL.Value);

            DoubleProdRegs globalMaxL = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMaxLimitGlobal, VolumeControlUnit, StrictSide.Left, programIdOfPassedSlot);
            DoubleProdRegs globalMaxR = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMaxLimitGlobal, VolumeControlUnit, StrictSide.Right, programIdOfPassedSlot);

            globalMaxL.Value = localValueToApply;
            globalMaxR.Value = localValueToApply;

            DoubleProdRegs localMinL = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMinLimitLocal, VolumeControlUnit, StrictSide.Left, programIdOfPassedSlot);
            // Taking the smaller minimum works the same way at the lower end: a left local min of
            // -8 and a right of -12 set both global minima to -12.
            double localValueToApplyMin = Math.Min(ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMinLimitLocal, VolumeControlUnit, StrictSide.Right, programIdOfPassedSlot).Value, localMinL.Value);

            DoubleProdRegs globalMinL = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMinLimitGlobal, VolumeControlUnit, StrictSide.Left, programIdOfPassedSlot);
            DoubleProdRegs globalMinR = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, VolumeControlMinLimitGlobal, VolumeControlUnit, StrictSide.Right, programIdOfPassedSlot);

            globalMinL.Value = localValueToApplyMin;
            globalMinR.Value = localValueToApplyMin;
        }
    }
}
