/*
 * Describes one XML "PanelGroup" of the preferences layout: an Id, optional attribute overrides
 * for its text and graphic keys, and its child panels. If an override is missing or empty, each
 * key is derived from Id on first read and cached in its field. After that, a change to Id does
 * not update the key unless the field is set back to null or empty. Label and Description resolve
 * the current keys through GetString.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Preferences;

[Serializable]
[XmlRoot(ElementName = "PanelGroup")]
public class PreferenceLayoutPanelGroup
{
    private const string StringPrefix = "String.Preferences.Group.";
    private const string LabelSuffix = ".Label";
    private const string DescriptionSuffix = ".Description";

    private string labelKey;
    private string descriptionKey;
    private string graphicKey;

    /// <summary>
    /// Panels is created here because the list has no public setter; XmlSerializer fills a list
    /// property that has no setter by adding to the existing instance.
    /// </summary>
    public PreferenceLayoutPanelGroup()
    {
        Panels = new List<PreferenceLayoutPanel>();
    }

    [XmlAttribute]
    public string Id { get; set; }

    [XmlIgnore]
    [LanguageChangeAware]
    public string Label => LabelKey.GetString();

    [XmlAttribute]
    public string LabelKey
    {
        get
        {
            // With Id "Hearing" this yields "String.Preferences.Group.Hearing.Label". If Id is
            // still null, concatenation gives "String.Preferences.Group..Label", and that value
            // stays cached.
            if (string.IsNullOrEmpty(labelKey))
            {
                labelKey = StringPrefix + Id + LabelSuffix;
            }

            return labelKey;
        }

        set => labelKey = value;
    }

    [XmlIgnore]
    [LanguageChangeAware]
    public string Description => DescriptionKey.GetString();

    [XmlAttribute]
    public string DescriptionKey
    {
        get
        {
            // The description key follows the same rule; for Id "Hearing" it is
            // "String.Preferences.Group.Hearing.Description".
            if (string.IsNullOrEmpty(descriptionKey))
            {
                descriptionKey = StringPrefix + Id + DescriptionSuffix;
            }

            return descriptionKey;
        }
        set => descriptionKey = value;
    }

    [XmlAttribute]
    public string GraphicKey
    {
        get
        {
            // Without an override, the graphic key is simply the Id, captured at the first read.
            if (string.IsNullOrEmpty(graphicKey))
            {
                graphicKey = Id;
            }

            return graphicKey;
        }
        set => graphicKey = value;
    }

    [XmlAttribute]
    public bool IsPluginHost { get; set; }

    [XmlElement("Panel")]
    public List<PreferenceLayoutPanel> Panels { get; private set; }
}
