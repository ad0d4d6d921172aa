/*
 * Decides applicability by comparing the configured Capabilities with the StringProperty values of
 * instrument keys. HasCapabilities chooses whether the key comes from the arguments or from each
 * selected side, and whether any or all listed capabilities must be present. Most modes return
 * false when their capability condition is met. Unknown modes return true.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Handles restriction related to hardware capabilities
    /// </summary>
    [Serializable]
    public class HardwareCapabilitiesRestriction : TrimmerRestriction
    {
        [XmlArray]
        public string[] Capabilities { get; set; }

        [XmlAttribute]
        public HasCapabilities HasCapabilities { get; set; }


        public override bool Applicable(RestrictionArguments arguments)
        {
            switch (HasCapabilities)
            {
                // A null key or property list makes hiCap null, so the result is false. A key with
                // none of the capabilities gives true.
                case HasCapabilities.AnyCapability:
                {
                    var hiCap = arguments.HIKey?.Properties?.OfType<StringProperty>().Select(p => p.Value).ToArray();
                    return hiCap != null && !Capabilities.Intersect(hiCap).Any();
                }
                case HasCapabilities.AnyCapabilityOnAnySide:
                {
                    // Stops at the first side that shares any capability. A side without a key is
                    // treated as having no capabilities.
                    foreach (var side in arguments.InstrumentSelection.AsEnumerable())
                    {
                        var hiCap = side.InstrumentKey?.Properties?.OfType<StringProperty>().Select(p => p.Value).ToArray() ?? Array.Empty<string>();
                        if (Capabilities.Intersect(hiCap).Any())
                            return false;
                    }
                    return true;
                }
                case HasCapabilities.AllCapabilitiesOnAnySide:
                {
                    foreach (var side in arguments.InstrumentSelection.AsEnumerable())
                    {
                        var hiCap = side.InstrumentKey?.Properties?.OfType<StringProperty>().Select(p => p.Value).ToArray() ?? Array.Empty<string>();
                        // Intersect yields distinct values, so for example Capabilities {A,B}
                        // against {A,B,C} gives a count of 2, equal to Length; one side holding
                        // all of them is enough to return false.
                        if (Capabilities.Intersect(hiCap).Count() == Capabilities.Length)
                            return false;
                    }
                    return true;
                }
                case HasCapabilities.AllCapabilitiesOnBothSides:
                {
                    // A single-sided selection always returns true. With both sides, false
                    // requires every side to hold all the capabilities.
                    if (arguments.InstrumentSelection.HasBoth())
                    {
                        foreach (var side in arguments.InstrumentSelection.AsEnumerable())
                        {
                            var hiCap = side.InstrumentKey?.Properties?.OfType<StringProperty>().Select(p => p.Value).ToArray() ?? Array.Empty<string>();
                            if (Capabilities.Intersect(hiCap).Count() != Capabilities.Length)
                                return true;
                        }
                        return false;
                    }
                    return true;
                }
                case HasCapabilities.AllCapabilitiesOnOneSide:
                {
                    // Uses only the key passed in the arguments, and returns true when it lacks at
                    // least one listed capability.
                    var hiCap = arguments.HIKey?.Properties?.OfType<StringProperty>().Select(p => p.Value).ToArray() ?? Array.Empty<string>();
                    return Capabilities.Intersect(hiCap).Count() != Capabilities.Length;
                }
                case HasCapabilities.NoCapabilityOnOneSide:
                {
                    // Returns true as soon as the key holds any listed capability. A missing key
                    // returns false.
                    var hiCap = arguments.HIKey?.Properties?.OfType<StringProperty>().Select(p => p.Value).ToArray() ?? Array.Empty<string>();
                    return Capabilities.Intersect(hiCap).Any();
                }
                default:
                    return true;
            }
        }
    }
}
