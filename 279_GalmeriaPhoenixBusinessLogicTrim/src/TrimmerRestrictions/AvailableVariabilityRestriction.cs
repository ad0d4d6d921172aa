using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions;

/// <summary>
/// Restricts the trimmer to ReadOnly if a prodreg variability is not defined.
/// Case1: NULL --> IsMultiSelection = false. Restriction applies ReadOnly if variability is not defined. Usage e.g:ALD Control
/// Case2: NULL --> IsMultiSelection = true. Restriction applies ReadOnly if variability is not defined in the product: Usage for VibroTinnitusSound
/// Case3: NULL --> IsMultiSelection = true. Overriding restricted values. Restriction applies ReadOnly if not all restricted values are defined in the product variability: Usage for ExternalInput.
/// </summary>
[Serializable]
public class AvailableVariabilityRestriction : TrimmerRestriction
{
    /// <summary>
    /// The name is looked up in the variability model for the device configuration.
    /// </summary>
    [XmlAttribute]
    public string VariabilityName { get; set; }

    [XmlAttribute]
    public bool IsMultiSelection { get; set; }

    [XmlArray]
    public string[] RestrictedValues { get; set; }

    public override bool Applicable(RestrictionArguments arguments)
    {
        // If no HIKey is given, the key of the left instrument is used, or the right one when
        // there is no left instrument.
        HipcConfiguration hiKey = arguments.HIKey ?? (arguments.InstrumentSelection.Left ?? arguments.InstrumentSelection.Right).InstrumentKey;
        var hearingDeviceConfiguration = hiKey.ToHearingDeviceConfiguration();
        if (IsMultiSelection)
        {
            string[] variationResults = arguments.QueryVariabilityModel.GetVariants(hearingDeviceConfiguration, VariabilityName);
            // A null variant list applies the restriction. Without RestrictedValues, a defined
            // list never applies it. With them, any restricted value missing from the list applies it.
            return variationResults is null || ((RestrictedValues is not null) && RestrictedValues.Any(val => !variationResults.Contains(val)));
        }

        return arguments.QueryVariabilityModel.GetVariant(hearingDeviceConfiguration, VariabilityName) is null;
    }
}
