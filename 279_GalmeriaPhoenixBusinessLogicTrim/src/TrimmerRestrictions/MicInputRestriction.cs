using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Hides or locks the setting when the microphone path is off for the current program on any
    /// checked ear, either because the device variant only offers the off gain or because the
    /// stored input source says "Off".
    /// </summary>
    [Serializable]
    public class MicInputRestriction : TrimmerRestriction
    {
        /// <summary>
        /// Results must be recomputed whenever the MicrophoneInput register changes for any side or
        /// program, since IsRestricted reads it directly.
        /// </summary>
        public override string[] InvalidateWhenProdRegsChanges
        {
            get { return new string[] { @"SystemPart=HearingInstrument\Side=*\ProgramId=*\Unit=InputSource\Name=MicrophoneInput" }; }
        }

        public override bool Applicable(RestrictionArguments arguments)
        {
            return IsRestricted(arguments, false);
        }

        /// <summary>
        /// With onlyConsiderQueriesSide true, only the ear named by the locator is checked; that
        /// requires Locator.Side to have a value, or Side.Value throws.
        /// </summary>
        protected static bool IsRestricted(RestrictionArguments arguments, bool onlyConsiderQueriesSide)
        {
            var programSlot = arguments.Locator.ProgramSlot;

            if (!programSlot.HasValue)
            {
                // bypassing the restriction because it will be always applied when there is no program
                // because the locator of the TrimmerLocator that the property is being accessed from will be missing it
                return true;
            }

            var programId = ProdRegsUtil.ProgramSlotToProgramId(programSlot.Value);

            // The first ear that is restricted ends the loop with true; the rule is off only when
            // every checked ear passes both tests.
            foreach (var side in arguments.InstrumentSelection.StrictSides())
            {
                // the new restriction order makes its currently impossible to filter every given restriction to the queried side
                // we need this condition to avoid calculating the restriction on sides where it would make no difference to the outcom
                if (onlyConsiderQueriesSide && side != arguments.Locator.Side.Value)
                    continue;

                var instrumentSelection = arguments.InstrumentSelection.Value(side);
                // A program missing on this ear leaves programSetup null, and that ear is skipped.
                var programSetup = instrumentSelection.Programs.ProgramSetups.FirstOrDefault(ps => ps.ProgramId == programId);
                if (programSetup == null)
                    continue;

                // Variability that's meant for when the insturment is in flight mode or a similar state
                var micPathInputGainVariabilityVariants =
                    arguments.QueryVariabilityModel.GetVariants(instrumentSelection.InstrumentKey.ToHearingDeviceConfiguration(),
                        programSetup.ProgramTemplate,
                        "PTM.MicPathInputGain");
                // A single "Off" variant means no other gain can be chosen for this template, so
                // the setting is restricted whatever the stored value is.
                if (micPathInputGainVariabilityVariants.Length == 1 && micPathInputGainVariabilityVariants.First() == "PTM.MicPathInputGain.Off")
                {
                    return true;
                }

                // The prodregs that's changed when mic is switched off
                var micInputOffValue = arguments.ProdRegs.HIProdRegs.Value(side).ProgramUnits.FirstOrDefault(p => p.ProgramId == programId)?.
                    ProgramUnits.FirstOrDefault(p => p.Name == "InputSource")?.StringValue.FirstOrDefault(p => p.Name == "MicrophoneInput")?.
                    Value;
                // A missing program, unit or register gives null here, which counts as not off.
                if (micInputOffValue == "Off")
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Never hides the setting; it only makes it read-only, and only looks at the ear being
    /// queried.
    /// </summary>
    public class MicInputIsReadOnlyRestriction : MicInputRestriction
    {
        public override bool Applicable(RestrictionArguments arguments)
        {
            return false;
        }

        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            return MicInputRestriction.IsRestricted(arguments, true);
        }
    }
}
