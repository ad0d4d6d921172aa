namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    using System;
    using System.Linq;

    /// <summary>
    /// Helper class is used to perform some validation operation on given trimmers or trimmer
    /// value types.
    /// </summary>
    internal static class TrimmerValidateArgumentsHelperMethods
    {
        /// <summary>
        /// Determines whether [is range reduced].
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        ///   <c>true</c> if [is range reduced] [the specified arguments]; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="InvalidOperationException">Could not find desired ProdRegs.</exception>
        private static bool IsRangeReduced(TrimmerValidateArguments arguments)
        {
            // First already throws InvalidOperationException when no match exists, so the null
            // check below does not fire for a missing entry.
            var binauralVcProdReg =
                arguments.ProdRegsToLegalize.First(p => p.Name == TrimmerNames.BinauralTinnitusVolumeControl);

            if (binauralVcProdReg is null)
            {
                throw new InvalidOperationException(
                    $"Could not find desired ProdRegs: {TrimmerNames.BinauralTinnitusVolumeControl}");
            }

            // A value that is not a StringProdRegs gives null and is reported as not found.
            var binauralProdRegEnableValue =
                ProdRegsUtil.Find(arguments.ProdRegs, binauralVcProdReg) as StringProdRegs;

            if (binauralProdRegEnableValue == null)
            {
                throw new InvalidOperationException(
                    $"Could not find desired ProdRegs: {TrimmerNames.BinauralTinnitusVolumeControl}");
            }

            return TrimmerEngineTinnitusUtils.IsRangeReduced(binauralProdRegEnableValue, arguments.InstrumentSelectionData);
        }

        /// <summary>
        /// Validates the volume control values.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        ///   <c>true</c> if any volume control value has been limited; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="InvalidOperationException">Could not find desired ProdRegs.</exception>
        internal static bool ValidateVolumeControlValues(this TrimmerValidateArguments arguments)
        {
            var changed = false;

            // Values are left alone when the range is not reduced.
            if (!IsRangeReduced(arguments))
            {
                return false;
            }

            // Every side and program locator with a max or min name is clamped: for example max
            // 8.0 becomes 5.0, min -7.5 becomes -5.0, and 3.0 is left as is.
            foreach (var p in arguments.ProdRegsToLegalize.Where(item => item.Name.Equals(TrimmerNames.VolumeControlMax) ||
            item.Name.Equals(TrimmerNames.VolumeControlMin)))
            {
                // Also throws when the value exists but is not a double.
                if (ProdRegsUtil.Find(arguments.ProdRegs, p) is not DoubleProdRegs pr)
                {
                    throw new InvalidOperationException("Could not find desired ProdRegs");
                }

                if (p.Name.Equals(TrimmerNames.VolumeControlMax) && pr.Value > 5.0d)
                {
                    pr.Value = 5.0d;

                    changed = true;
                }
                else if (p.Name.Equals(TrimmerNames.VolumeControlMin) && pr.Value < -5.0d)
                {
                    pr.Value = -5.0d;
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Return the programId which have been changed for.
        /// This programId can be used for example to determine which default binaural settings that should be changed
        /// </summary>
        /// <param name="trimmerValidateArguments">The dispatch arguments</param>
        /// <returns></returns>
        internal static ProgramId? ChangedForProgram(this TrimmerValidateArguments trimmerValidateArguments)
        {
            TrimmerLocator locator = null;

            // A matrix action is checked first; any other ChangeAction type, or null, gives no
            // locator.
            if (trimmerValidateArguments.ChangeAction is
                MatrixTrimmerAction matrixTrimmerAction)
            {
                locator = matrixTrimmerAction.Locator;
            }
            else if (trimmerValidateArguments.ChangeAction is
                TrimmerAction regularTrimmerAction)
            {
                locator = regularTrimmerAction.Locator;
            }

            // Null means the change was not tied to a program slot.
            if (locator == null || locator.ProgramSlot is not { } programSlot)
            {
                return null;
            }

            return ProdRegsUtil.ProgramSlotToProgramId(programSlot);
        }
    }
}
