/*
 * Holds one NOAH session, meaning its creation date and an ordered list of actions, and converts
 * it to and from a Session XML element, handing each Action element to NoahAction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.Nhax;
internal class NoahSession : INoahSession, INoahFileXmlSerialization
{
	public NoahSession()
	{
		Actions = new List<INoahAction>();
	}

	public IList<INoahAction> Actions { get; private set; }

	public DateTime DateCreated { get; set; }

	/// <summary>
	/// Actions is always the List created in the constructor, so the cast holds; the sort reorders
	/// it in place.
	/// </summary>
	public void SortActions(IComparer<INoahAction> comparable)
	{
		((List<INoahAction>)Actions).Sort(comparable);
	}

	/// <summary>
	/// A CreateDate that throws ArgumentException or FormatException leaves DateCreated at its
	/// previous value. Exceptions from an action are not caught here, so they abort the whole
	/// session.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions are handled.")]
	public void Deserialize(XmlElement xmlElement)
	{
		try
		{
			DateTime date;
			if (Helper.TryParseFromIso8601DateTime(xmlElement.Attributes["CreateDate"].Value, out date))
			{
				DateCreated = date;
			}
			else
			{
				DateCreated = Constants.UnspecifiedDate;
			}
		}
		catch (ArgumentException)
		{
		}
		catch (FormatException)
		{
		}

		foreach (XmlElement actionElem in xmlElement.SelectNodes("Action"))
		{
			var noahAction = new NoahAction();
			noahAction.Deserialize(actionElem);
			Actions.Add(noahAction);
		}
	}

	public void SerializeInto(XmlDocument xmlDoc, XmlElement xmlNode)
	{
		XmlElement sessionElem = xmlDoc.CreateElement("Session");
		xmlNode.AppendChild(sessionElem);
		// CreateDate is written date-only, so the session's time of day is lost on export.
		sessionElem.SetAttribute("CreateDate", DateCreated.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		foreach (INoahAction action in Actions)
		{
			((INoahFileXmlSerialization)action).SerializeInto(xmlDoc, sessionElem);
		}
	}
}
