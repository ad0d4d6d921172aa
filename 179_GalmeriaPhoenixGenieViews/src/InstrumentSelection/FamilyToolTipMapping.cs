/*
 * Describes tooltip data read from XML: an Ids attribute plus repeated Style elements collected
 * into Styles.
 */
namespace Galmeria.Phoenix.GenieViews.InstrumentSelection;

using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class FamilyToolTipMapping
{
    public FamilyToolTipMapping()
    {
        // Created here so Styles is never null, even when no Style elements are present.
        Styles = new List<StyleToolTipMapping>();
    }

    [XmlAttribute("Ids")]
    public string? Ids { get; set; }

    [XmlElement("Style")]
    public List<StyleToolTipMapping> Styles { get; }
}
