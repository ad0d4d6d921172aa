namespace Galmeria.Phoenix.CommonUI.Preferences;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;

using Galmeria.Phoenix.Composition;

/// <summary>
/// Class used for data binding to controls on Factory and User Input Demo UI.
/// Represents an XmlElement with type, path + instance, condition name in the xml-bound class defined by elementType and the values.
/// </summary>
[Serializable]
public class PreferenceElement
{
	/// <summary>
	/// Options starts empty because its setter is private, and XML deserialization adds to this
	/// list.
	/// </summary>
	public PreferenceElement()
	{
		Options = new List<PreferenceOption>();
	}
		
	[XmlAttribute]
	public string Id { get; set; }

	[XmlAttribute]
	public string Instance { get; set; }
	
	[XmlAttribute("Type")]	
	public string ElementType { get; set; }
	
	[XmlAttribute]
	public SelectionMode SelectionMode { get; set; }
	
	[XmlElement("Option")]
	public List<PreferenceOption> Options { get; private set; }

	[XmlAttribute]
	public string ConditionName { get; set; }
}
