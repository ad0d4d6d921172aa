/*
 * Root of the preferences layout: a list of XML "PanelGroup" elements, created empty so
 * deserialization can add to it, plus a ShowMissingPanels flag attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.Preferences;

[Serializable]
public class PreferenceLayoutView
{
    public PreferenceLayoutView()
    {
        Groups = new List<PreferenceLayoutPanelGroup>();
    }

    [XmlElement("PanelGroup")]
    public List<PreferenceLayoutPanelGroup> Groups { get; private set; }

    [XmlAttribute]
    public bool ShowMissingPanels
    {
        get;
        set;
    }
}
