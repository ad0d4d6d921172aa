/*
 * Applies restrictions from hardware capability strings on one side compared with the opposite
 * side. It also uses the binaural hardware constraint computed from the instrument selection and
 * prod regs. The side comes from the caller's locator; the opposite side's instrument key is
 * wrapped in fresh arguments so that the same capability check runs on both sides.
 */
using System;
using System.Linq;
using System.Xml.Serialization;


namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Handles restrictions related to hardware binaural communication capabilities
    /// It is either restricting entire trimmer from being applicable for WL HW with missing binaural communication
    /// or making some side/HL dependent feature readonly
    /// or matching prodreg value to control readonly status for WL HW with missing binaural communication
    /// </summary>
    [Serializable]
    public class HardwareCapabilitiesAndBinauralCommunicationRestriction : TrimmerRestriction
    {
        public override string[] InvalidateWhenProdRegsChanges => new[] { LocalControlConfiguration.LocatorForInvalidatingResult };

        [XmlArray]
        public string[] Capabilities { get; set; }


        /// <summary>
        /// Read-only only under WLWithMasterDisabled, when this side has none of the capabilities
        /// and the opposite side has at least one. A locator with no side is never read-only.
        /// </summary>
        public override bool IsReadOnly(RestrictionArguments arguments)
        {
            if (LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs) == BinauralHardwareConstraint.WLWithMasterDisabled)
            {
                var side = arguments.Locator.Side;

                if (side != null)
                {
                    var otherArguments = CreateRestrictionArgumentsForOtherSide(arguments, side.Value);

                    if (!HasSideAnyOfGivenCapabilities(arguments, Capabilities) && HasSideAnyOfGivenCapabilities(otherArguments, Capabilities))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Not applicable when this side has a capability. It is also not applicable when both
        /// sides are fitted, the constraint is not NoWL, and the opposite side has one. Every other
        /// case returns true, including a locator with no side.
        /// </summary>
        public override bool Applicable(RestrictionArguments arguments)
        {
            var side = arguments.Locator.Side;

            if (side != null)
            {
                if (HasSideAnyOfGivenCapabilities(arguments, Capabilities))
                    return false;
                
                if (arguments.InstrumentSelection.HasBoth())
                {
                    var otherArguments = CreateRestrictionArgumentsForOtherSide(arguments, side.Value);


                    if (LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs) != BinauralHardwareConstraint.NoWL && HasSideAnyOfGivenCapabilities(otherArguments, Capabilities))
                        return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Only HIKey is filled. If the selection or the opposite side is missing, the key is null,
        /// and the capability check treats that as having no capability.
        /// </summary>
        private static RestrictionArguments CreateRestrictionArgumentsForOtherSide(RestrictionArguments arguments, StrictSide side)
        {
            var result = new RestrictionArguments { HIKey = arguments?.InstrumentSelection?.Value(side.Flip())?.InstrumentKey };

            return result;
        }

        /// <summary>
        /// True when any StringProperty value of the key appears in capabilities. A null key or
        /// property list gives false.
        /// </summary>
        private static bool HasSideAnyOfGivenCapabilities(RestrictionArguments arguments, string[] capabilities)
        {
            bool? hasCapability = arguments?.HIKey?.Properties?.OfType<StringProperty>().Any(p => capabilities.Contains(p.Value));
            return hasCapability ?? false;
        }

    }
}
