/*
 * Decides whether a control is restricted from the beam former pattern and noise reduction control
 * prod regs. IsRestricted first checks which of three pattern criteria are configured. It then
 * narrows both wildcard paths to the caller's program slot and side and collects the matching
 * string values through GetProdRegs. It returns false when every noise reduction control value is
 * "On". Otherwise it applies the first configured criterion in a fixed order. The two derived
 * classes route that result into IsEmpty or IsReadOnly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Base class that is used to restrict value field and checkboxes based on the EditingModel configuration
    /// </summary>
    [Serializable]
    public abstract class DirectionalityAndNoiseReductionDependentRestriction : TrimmerRestriction
    {
        /// <summary>
        /// Side and program are wildcards here; IsRestricted narrows them per call, and
        /// InvalidateWhenProdRegsChanges returns both paths unchanged.
        /// </summary>
        private const string DirectionalityPath = "SystemPart=HearingInstrument\\Side=*\\ProgramId=*\\Unit=NoiseSuppression\\Name=BeamFormerPattern";
        private const string ControlPath = "SystemPart=HearingInstrument\\Side=*\\ProgramId=*\\Unit=NoiseSuppression\\Name=NoiseReductionControl";

        /// <summary>
        /// RestrictedBeamFormerPatternValues
        /// </summary>
        [XmlArray("RestrictedBeamFormerPatternValues")]
        public string[] RestrictedBeamFormerPatternValues { get; set; }

        /// <summary>
        /// AllowedBeamFormerPatternValue
        /// </summary>
        [XmlAttribute("AllowedBeamFormerPatternValue")]
        public string AllowedBeamFormerPatternValue { get; set; }

        /// <summary>
        /// OneSideSufficientBeamFormerPatternValue
        /// </summary>
        [XmlAttribute("OneSideSufficientBeamFormerPatternValue")]
        public string OneSideSufficientBeamFormerPatternValue { get; set; }

        /// <summary>
        /// see base class
        /// </summary>
        public override string[] InvalidateWhenProdRegsChanges { get { return new[] { DirectionalityPath, ControlPath }; } }

        /// <summary>
        /// see base class
        /// </summary>
        /// <param name="arguments"></param>
        protected bool IsRestricted(RestrictionArguments arguments)
        {
            // With no criterion configured, every check below would skip to the final return
            // false, so the call throws instead.
            if (RestrictedBeamFormerPatternValues == null && string.IsNullOrEmpty(AllowedBeamFormerPatternValue) && string.IsNullOrEmpty(OneSideSufficientBeamFormerPatternValue))
            {
                throw new ArgumentException("BeamFormerPattern restricted, allowed or one side sufficient value must be provided.");
            }
            if (RestrictedBeamFormerPatternValues != null && !string.IsNullOrEmpty(AllowedBeamFormerPatternValue) && !string.IsNullOrEmpty(OneSideSufficientBeamFormerPatternValue))
            {
                throw new ArgumentException("Either restricted, allowed or one side sufficient BeamFormerPattern value must be provided.");
            }

            HiProdRegsLocator directionalityLocator = HiProdRegsLocator.Parse(DirectionalityPath);
            HiProdRegsLocator controlsLocator = HiProdRegsLocator.Parse(ControlPath);

            TrimmerLocator locator = arguments.Locator;
            // If the locator has no program slot or no side, the parsed locator is left as it is,
            // and GetProdRegs then searches every ProgramId value or every selected side.
            if (locator.ProgramSlot != null)
            {
                ProgramId programId = ProdRegsUtil.ProgramSlotToProgramId(locator.ProgramSlot.Value);
                directionalityLocator = directionalityLocator.CloneWithProgram(programId);
                controlsLocator = controlsLocator.CloneWithProgram(programId);
            }
            if (locator.Side != null)
            {
                StrictSide side = locator.Side.Value;
                directionalityLocator = directionalityLocator.CloneWithSide(side);
                controlsLocator = controlsLocator.CloneWithSide(side);
            }

            List<StringProdRegs> directionalityPatterns = GetProdRegs(arguments, directionalityLocator).ToList();
            IEnumerable<StringProdRegs> controlPatterns = GetProdRegs(arguments, controlsLocator);

            // All is true on an empty sequence, so when no control value is found the control is
            // also left unrestricted. If only one side reads "On", the pattern criteria below
            // decide.
            if (controlPatterns.All(pr => pr.Value == "On"))
            {
                //it is On, but no restriction should be applied
                return false;
            }

            // Toggle checkboxes based on value
            if (RestrictedBeamFormerPatternValues != null)
            {
                // Restricted when every found pattern contains at least one listed value as a
                // substring. An empty pattern list also counts as restricted.
                return directionalityPatterns.All(pr => RestrictedBeamFormerPatternValues.Any(restrictedValue => pr.Value.Contains(restrictedValue)));
            }

            if (!string.IsNullOrEmpty(AllowedBeamFormerPatternValue))
            {
                // Restricted unless every found pattern contains the allowed value. With no
                // patterns found, All is true and nothing is restricted.
                return !directionalityPatterns.All(pr => pr.Value.Contains(AllowedBeamFormerPatternValue));
            }

            // multi-programs
            if (!string.IsNullOrEmpty(OneSideSufficientBeamFormerPatternValue))
            {
                // A single matching pattern on any side or program lifts the restriction. An empty
                // pattern list is restricted.
                return !directionalityPatterns.Any(pr => pr.Value.Contains(OneSideSufficientBeamFormerPatternValue));
            }

            return false;
        }

        /// <summary>
        /// Takes the HI prod regs of each chosen side, keeps the program units in the chosen
        /// programs and the units named like the locator's unit, then keeps the string values named
        /// like the locator's name. The query is lazy and runs again each time it is enumerated.
        /// </summary>
        private IEnumerable<StringProdRegs> GetProdRegs(RestrictionArguments arguments, HiProdRegsLocator locator)
        {
            IEnumerable<StrictSide> sides = locator.Side == null ? arguments.InstrumentSelection.StrictSides() : new[] { locator.Side.Value };
            IEnumerable<ProgramId> programs = locator.ProgramId == null ? Enum.GetValues(typeof(ProgramId)).Cast<ProgramId>() : new[] { locator.ProgramId.Value };

            return sides.SelectMany(side => arguments.ProdRegs.HIProdRegs.Value(side).ProgramUnits)
                        .Where(programProdRegs => programs.Contains(programProdRegs.ProgramId))
                        .SelectMany(programProdRegs => programProdRegs.ProgramUnits)
                        .Where(unit => unit.Name == locator.Unit)
                        .SelectMany(unit => unit.StringValue)
                        .Where(stringProdReg => ((ProdRegsValue)stringProdReg).Name == locator.Name);
        }
    }
}
