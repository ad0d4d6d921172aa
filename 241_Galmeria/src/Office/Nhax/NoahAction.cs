/*
 * Converts one NOAH action between an Action XML element and in-memory properties. Deserialize
 * fills a fresh instance from the element's attributes and child elements, and SerializeInto
 * builds an Action element under a given parent from the properties. Binary payloads are held as
 * hex strings in memory and written as base64 text in XML, through Helper conversions. Dates that
 * fail to parse become Constants.UnspecifiedDate, which the writer treats as absent for
 * LastModifiedDate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.Nhax;
internal sealed class NoahAction : INoahAction, INoahFileXmlSerialization
{
	private const string NoahLogin = "ABC"; // Hardcoded user initials for NOAH, since our application does not use any user accounts.

	/// <summary>
	/// Dependencies is created once here and only appended to by Deserialize, so an instance should
	/// be deserialized at most once or its reference list gains duplicates.
	/// </summary>
	public NoahAction()
	{
		Dependencies = new List<int>();
	}

	public int Id { get; set; }

	public ModuleId ModuleId { get; set; }

	public string UserId { get; set; }

	public string Description { get; set; }

	public string Hidden { get; set; }

	public string Removed { get; set; }

	public DateTime DateCreated { get; set; }

	public DateTime ActionGroup { get; set; }

	public DateTime LastModifiedDate { get; set; }

	public string DataFormatCodePrivate { get; set; }

	public string DataFormatCodeStandard { get; set; }

	public short DataTypeCode { get; set; }

	public string DevTypeCode { get; set; }

	public string PublicData { get; set; }

	public string PrivateData { get; set; }

	public IList<int> Dependencies { get; private set; }

	[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Allow all exceptions.")]
	public void Deserialize(XmlElement xmlElement)
	{
		// Optional attributes use HasAttribute with a fallback of 0 or an empty string. Attributes
		// read straight through Attributes[...].Value are required, because the indexer yields
		// null for a missing one and the Value access throws; NoahClient.ParseNoahSessions then
		// skips the whole session.
		Id = xmlElement.HasAttribute("UniqueId") ? int.Parse(xmlElement.Attributes["UniqueId"].Value, CultureInfo.InvariantCulture) : 0;
		DataTypeCode = Convert.ToInt16(xmlElement.Attributes["DataTypeCode"].Value, CultureInfo.InvariantCulture);
		DataFormatCodePrivate = xmlElement.Attributes["DataFmtCodePriv"].Value;
		DataFormatCodeStandard = xmlElement.Attributes["DataFmtCodeStd"].Value;
		Description = xmlElement.HasAttribute("Description") ? xmlElement.Attributes["Description"].Value : "";
		ModuleId = (ModuleId) Convert.ToInt32(xmlElement.Attributes["ModuleId"].Value, CultureInfo.InvariantCulture);
		UserId = xmlElement.HasAttribute("UserID") ? xmlElement.Attributes["UserID"].Value : "";
		DevTypeCode = xmlElement.Attributes["DevTypeCode"].Value;
		DateCreated = GetDateAttribute(xmlElement, "CreateDate");
		ActionGroup = GetDateAttribute(xmlElement, "ActionGroup");
		LastModifiedDate = GetDateAttribute(xmlElement, "LastModifiedDate");
		Removed = xmlElement.Attributes["Removed"].Value;
		Hidden = xmlElement.Attributes["Hidden"].Value;
		// Payload children are optional, and when one is absent the matching property keeps its
		// current value instead of being cleared.
		XmlNode publicDataElement = xmlElement.SelectSingleNode("PublicData");
		if (publicDataElement != null)
		{
			PublicData = Helper.Base64ToHex(publicDataElement.InnerText);
		}

		XmlNode privateDataElement = xmlElement.SelectSingleNode("PrivateData");
		if (privateDataElement != null)
		{
			PrivateData = Helper.Base64ToHex(privateDataElement.InnerText);
		}

		// Each UniqueIDRef child holds the integer id of another action; a non-numeric value makes
		// int.Parse throw FormatException.
		XmlNodeList dependencyElements = xmlElement.SelectNodes("UniqueIDRef");
		if (dependencyElements != null)
		{
			foreach (XmlNode dependencyElem in dependencyElements)
			{
				Dependencies.Add(int.Parse(dependencyElem.InnerText, CultureInfo.InvariantCulture));
			}
		}
	}

	public void SerializeInto(XmlDocument document, XmlElement parent)
	{
		XmlElement actionNode = document.CreateElement("Action");
		parent.AppendChild(actionNode);
		actionNode.SetAttribute("UniqueId", Id.ToString(CultureInfo.InvariantCulture));
		actionNode.SetAttribute("DataTypeCode", DataTypeCode.ToString(CultureInfo.InvariantCulture));
		actionNode.SetAttribute("DataFmtCodePriv", DataFormatCodePrivate);
		actionNode.SetAttribute("DataFmtCodeStd", DataFormatCodeStandard);
		actionNode.SetAttribute("Description", Description);
		actionNode.SetAttribute("ModuleId", ((int) ModuleId).ToString(CultureInfo.InvariantCulture));
		actionNode.SetAttribute("UserInitials", NoahLogin);
		actionNode.SetAttribute("DevTypeCode", "0"); // The DevTypeCode attribute is always overwritten by NOAH, so there is no point in exporting the actual DevTypeCode value.
		// The "s" format writes the sortable yyyy-MM-ddTHH:mm:ss pattern with no offset,
		// independent of the current culture.
		actionNode.SetAttribute("CreateDate", DateCreated.ToString("s", CultureInfo.InvariantCulture));
		actionNode.SetAttribute("ActionGroup", ActionGroup.ToString("s", CultureInfo.InvariantCulture));
		// A LastModifiedDate that is unspecified or DateTime.MinValue is left out entirely rather
		// than written as a placeholder date.
		if (LastModifiedDate != Constants.UnspecifiedDate && LastModifiedDate != DateTime.MinValue)
		{
			actionNode.SetAttribute("LastModifiedDate", LastModifiedDate.ToString("s", CultureInfo.InvariantCulture));
		}

		// Removed and Hidden are written as "0" whatever the Removed and Hidden properties hold.
		actionNode.SetAttribute("Removed", "0");
		actionNode.SetAttribute("Hidden", "0");
		// Null or empty payloads produce no child element, which matches Deserialize leaving a
		// property untouched when its element is missing.
		if (!string.IsNullOrEmpty(PublicData))
		{
			XmlElement publicDataNode = document.CreateElement("PublicData");
			actionNode.AppendChild(publicDataNode);
			publicDataNode.InnerText = Helper.HexToBase64(PublicData);
		}

		if (!string.IsNullOrEmpty(PrivateData))
		{
			XmlElement privateDataNode = document.CreateElement("PrivateData");
			actionNode.AppendChild(privateDataNode);
			privateDataNode.InnerText = Helper.HexToBase64(PrivateData);
		}

		foreach (int dependency in Dependencies)
		{
			XmlElement dependencyNode = document.CreateElement("UniqueIDRef");
			actionNode.AppendChild(dependencyNode);
			dependencyNode.InnerText = dependency.ToString(CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Used by Deserialize for its three date attributes. Any value that
	/// Helper.TryParseFromIso8601DateTime rejects comes back as Constants.UnspecifiedDate instead
	/// of throwing.
	/// </summary>
	internal static DateTime GetDateAttribute(XmlElement xmlElement, string attributeName)
	{
		DateTime dateTime;
		if (!Helper.TryParseFromIso8601DateTime(xmlElement.GetAttribute(attributeName), out dateTime))
		{
			dateTime = Constants.UnspecifiedDate;
		}

		return dateTime;
	}
}
