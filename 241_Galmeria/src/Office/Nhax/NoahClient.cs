/*
 * Holds one client record for NOAH and converts it to and from a Patient XML document.
 * LoadPublicProperties fills the personal fields from such a document, and SerializeAsXml builds
 * one that includes a Sessions element holding every session in NoahSessionsToWrite. Sessions read
 * back are kept apart: ParseNoahSessions builds new NoahSession objects from the bytes returned by
 * the GetData delegate, which must be set first. Absent values become empty strings or
 * Constants.UnspecifiedDate on load and are left out on write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Office.Nhax;
internal class NoahClient : INoahClient
{
	/// <summary>
	/// Holds the sessions that SerializeAsXml emits. Each entry must be a NoahSession, because the
	/// writer casts to that type.
	/// </summary>
	private IList<INoahSession> noahSessionsToWrite = new List<INoahSession>();
	/// <summary>
	/// The three dates start unspecified, so a client that is never loaded or assigned writes no
	/// BirthDate, CreateDate or LastModifiedDate attribute.
	/// </summary>
	private DateTime birthday = Constants.UnspecifiedDate;
	private DateTime dateCreated = Constants.UnspecifiedDate;
	private DateTime dateModified = Constants.UnspecifiedDate;

	public NoahClient()
	{
		Gender = Gender.Undefined;
	}

	internal void LoadPublicProperties(XmlDocument xml)
	{
		// Each //@Name path matches an attribute of that name anywhere in the document, and
		// GetInnerTextOfNode takes the first match in document order. An attribute on the root
		// Patient element therefore wins over one on a descendant. Only LastModifiedDate is
		// anchored to /Patient.
		AddressLine1 = GetInnerTextOfNode(xml, "//@Address1");
		AddressLine2 = GetInnerTextOfNode(xml, "//@Address2");
		AddressLine3 = GetInnerTextOfNode(xml, "//@Address3");
		FirstName = GetInnerTextOfNode(xml, "//@FirstName");
		LastName = GetInnerTextOfNode(xml, "//@LastName");
		MiddleName = GetInnerTextOfNode(xml, "//@MiddleName");
		UserId = GetInnerTextOfNode(xml, "//@UserInitials");
		ClientNo = GetInnerTextOfNode(xml, "//@PatientNo");
		City = GetInnerTextOfNode(xml, "//@City");
		State = GetInnerTextOfNode(xml, "//@Province");
		Zip = GetInnerTextOfNode(xml, "//@Zip");
		PhoneHome = GetInnerTextOfNode(xml, "//@HomePhone");
		PhoneWork = GetInnerTextOfNode(xml, "//@WorkPhone");
		PhoneMobile = GetInnerTextOfNode(xml, "//@MobilePhone");
		Email = GetInnerTextOfNode(xml, "//@EMail");
		Title = GetInnerTextOfNode(xml, "//@Title");
		Country = GetInnerTextOfNode(xml, "//@Country");
		// On a parse failure the field is reset, because the out argument has already overwritten
		// it with whatever the helper assigned.
		if (!Helper.TryParseFromIso8601DateTime(GetInnerTextOfNode(xml, "//@BirthDate"), out birthday))
		{
			birthday = Constants.UnspecifiedDate;
		}

		var genderCode = GetInnerTextOfNode(xml, "//@Gender");
		// Only "1" and "2" change Gender; any other or missing code leaves the current value,
		// which is Undefined for a new instance.
		if (genderCode == "1")
		{
			Gender = Gender.Male;
		}
		else if (genderCode == "2")
		{
			Gender = Gender.Female;
		}

		SocialSecurityNumber = GetInnerTextOfNode(xml, "//@SSNumber");
		Insurance1 = GetInnerTextOfNode(xml, "//@Insurance1");
		Insurance1No = GetInnerTextOfNode(xml, "//@Other1");
		Insurance2 = GetInnerTextOfNode(xml, "//@Insurance2");
		Insurance2No = GetInnerTextOfNode(xml, "//@Other2");
		Referral = GetInnerTextOfNode(xml, "//@Referral");
		Physician = GetInnerTextOfNode(xml, "//@Physician");
		Comment = string.Empty;
		// Only the last Comment element under PatientComments is kept, decoded from base64 by
		// ClientCommentConverter. Comment stays empty when there is none.
		XmlNode commentsElement = xml.SelectSingleNode("//PatientComments");
		if (commentsElement != null)
		{
			XmlNodeList commentElements = commentsElement.SelectNodes("Comment");
			if (commentElements != null && commentElements.Count > 0)
			{
				Comment = ClientCommentConverter.FromBase64ToString(commentElements[commentElements.Count - 1].InnerText);
			}
		}

		if (!Helper.TryParseFromIso8601DateTime(GetInnerTextOfNode(xml, "//@CreateDate"), out dateCreated))
		{
			dateCreated = Constants.UnspecifiedDate;
		}

		if (!Helper.TryParseFromIso8601DateTime(GetInnerTextOfNode(xml, "/Patient/@LastModifiedDate"), out dateModified))
		{
			dateModified = Constants.UnspecifiedDate;
		}
	}

	/// <summary>
	/// Supplies the serialized sessions document that ParseNoahSessions reads, so it must be
	/// assigned before that call.
	/// </summary>
	internal GetDataDelegate GetData { get; set; }

	/// <summary>
	/// Returns whatever sessions parsed, possibly none. A failure while fetching or loading the
	/// whole document is logged and yields an empty list. A failure in one Session element,
	/// including any of its Action elements, is logged and skips only that session. An unset
	/// GetData throws NullReferenceException when invoked, which lands in the outer catch.
	/// </summary>
	public IList<INoahSession> ParseNoahSessions(ILogging logging)
	{
		var noahSessions = new List<INoahSession>();
		var noahSessionsDoc = new XmlDocument();
		try
		{
			byte[] data = GetData();
			using (var ms = new MemoryStream(data))
			{
				noahSessionsDoc.Load(ms);
			}

			// //Sessions takes the first Sessions element anywhere in the document. When there is
			// none, the result is empty and nothing is logged.
			XmlNode sessionsElem = noahSessionsDoc.SelectSingleNode("//Sessions");
			if (sessionsElem != null)
			{
				foreach (XmlElement sessionElem in sessionsElem.SelectNodes("Session"))
				{
					var noahSession = new NoahSession();
					try
					{
						noahSession.Deserialize(sessionElem);
						noahSessions.Add(noahSession);
					}
					catch (Exception ex)
					{
						logging.Error(string.Format("Failed to parse NOAH session: " + ex.Message));
					}
				}
			}
		}
		catch (Exception ex)
		{
			logging.Error(string.Format("Failed to parse NOAH sessions for client: " + ex.Message));
		}

		return noahSessions;
	}

	public IList<INoahSession> NoahSessionsToWrite
	{
		get
		{
			return noahSessionsToWrite;
		}

		set
		{
			noahSessionsToWrite = value;
		}
	}

	public Gender Gender { get; set; }

	public string Title { get; set; }

	public string AddressLine1 { get; set; }

	public string AddressLine2 { get; set; }

	public string AddressLine3 { get; set; }

	public string City { get; set; }

	public string State { get; set; }

	public string Zip { get; set; }

	public string PhoneHome { get; set; }

	public string PhoneWork { get; set; }

	public string PhoneMobile { get; set; }

	public string Fax { get; set; }

	public string Email { get; set; }

	public string SocialSecurityNumber { get; set; }

	public string Inspection { get; set; }

	public string Hospital { get; set; }

	public string Comment { get; set; }

	public string Insurance1 { get; set; }

	public string Insurance1No { get; set; }

	public string Insurance2 { get; set; }

	public string Insurance2No { get; set; }

	public string Referral { get; set; }

	public string Physician { get; set; }

	public string Country { get; set; }

	public DateTime Birthday
	{
		get
		{
			return birthday;
		}

		set
		{
			birthday = value;
		}
	}

	public DateTime DateCreated
	{
		get
		{
			return dateCreated;
		}

		set
		{
			dateCreated = value;
		}
	}

	public DateTime DateModified
	{
		get
		{
			return dateModified;
		}

		set
		{
			dateModified = value;
		}
	}

	public string UserId { get; set; }

	public string ClientNo { get; set; }

	public string FirstName { get; set; }

	public string LastName { get; set; }

	public string MiddleName { get; set; }

	/// <summary>
	/// Builds a new document whose root is Patient, with one attribute per non-empty property and
	/// child elements for the comment and the sessions. Fax, Inspection and Hospital are neither
	/// written here nor read by LoadPublicProperties.
	/// </summary>
	internal XmlDocument SerializeAsXml()
	{
		var xmlDoc = new XmlDocument();
		XmlNode rootNode = xmlDoc.CreateElement("Patient");
		xmlDoc.AppendChild(rootNode);
		AppendAttribute("Address1", AddressLine1, rootNode, xmlDoc);
		AppendAttribute("Address2", AddressLine2, rootNode, xmlDoc);
		AppendAttribute("Address3", AddressLine3, rootNode, xmlDoc);
		AppendAttribute("FirstName", FirstName, rootNode, xmlDoc);
		AppendAttribute("LastName", LastName, rootNode, xmlDoc);
		AppendAttribute("MiddleName", MiddleName, rootNode, xmlDoc);
		AppendAttribute("UserInitials", UserId, rootNode, xmlDoc);
		AppendAttribute("PatientNo", ClientNo, rootNode, xmlDoc);
		AppendAttribute("City", City, rootNode, xmlDoc);
		AppendAttribute("Province", State, rootNode, xmlDoc);
		AppendAttribute("Zip", Zip, rootNode, xmlDoc);
		AppendAttribute("HomePhone", PhoneHome, rootNode, xmlDoc);
		AppendAttribute("WorkPhone", PhoneWork, rootNode, xmlDoc);
		AppendAttribute("MobilePhone", PhoneMobile, rootNode, xmlDoc);
		AppendAttribute("EMail", Email, rootNode, xmlDoc);
		AppendAttribute("Title", Title, rootNode, xmlDoc);
		AppendAttribute("Country", Country, rootNode, xmlDoc);
		// BirthDate is written date-only as yyyy-MM-dd, so any time of day is dropped.
		if (Birthday != Constants.UnspecifiedDate)
		{
			AppendAttribute("BirthDate", Birthday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), rootNode, xmlDoc);
		}

		AppendAttribute("Gender", ((int)Gender).ToString(CultureInfo.InvariantCulture), rootNode, xmlDoc);
		AppendAttribute("SSNumber", SocialSecurityNumber, rootNode, xmlDoc);
		AppendAttribute("Insurance1", Insurance1, rootNode, xmlDoc);
		AppendAttribute("Other1", Insurance1No, rootNode, xmlDoc);
		AppendAttribute("Insurance2", Insurance2, rootNode, xmlDoc);
		AppendAttribute("Other2", Insurance2No, rootNode, xmlDoc);
		AppendAttribute("Referral", Referral, rootNode, xmlDoc);
		AppendAttribute("Physician", Physician, rootNode, xmlDoc);

		if (DateCreated != Constants.UnspecifiedDate)
		{
			AppendAttribute("CreateDate", DateCreated.ToString("s", CultureInfo.InvariantCulture), rootNode, xmlDoc);
		}

		if (DateModified != Constants.UnspecifiedDate)
		{
			AppendAttribute("LastModifiedDate", DateModified.ToString("s", CultureInfo.InvariantCulture), rootNode, xmlDoc);
		}

		// The comment is written as a single base64 Comment element with Format set to "1", so
		// LoadPublicProperties, which reads the last Comment, gets it back.
		if (!string.IsNullOrEmpty(Comment))
		{
			XmlElement commentsElem = xmlDoc.CreateElement("PatientComments");
			rootNode.AppendChild(commentsElem);
			AppendAttribute("Format", "1", commentsElem, xmlDoc);
			XmlElement commentElem = xmlDoc.CreateElement("Comment");
			commentElem.InnerText = ClientCommentConverter.StringToBase64(Comment);
			commentsElem.AppendChild(commentElem);
		}

		// Sessions is always added, and stays empty when NoahSessionsToWrite has no entries.
		// Sessions are appended in list order, and an entry that is not a NoahSession throws
		// InvalidCastException.
		XmlElement sessionsElem1 = xmlDoc.CreateElement("Sessions");
		rootNode.AppendChild(sessionsElem1);
		foreach (INoahSession session in NoahSessionsToWrite)
		{
			((NoahSession)session).SerializeInto(xmlDoc, sessionsElem1);
		}

		return xmlDoc;
	}

	/// <summary>
	/// Returns the matched node's text, or an empty string when the path matches nothing, so
	/// LoadPublicProperties never sets a string property to null.
	/// </summary>
	protected static string GetInnerTextOfNode(XmlDocument xml, string xPath)
	{
		XmlNode node = xml.SelectSingleNode(xPath);
		if (node != null)
		{
			return node.InnerText;
		}

		return "";
	}

	/// <summary>
	/// Null or empty values add no attribute. As a result, a property that was null and one that
	/// was empty both come back as an empty string after a load.
	/// </summary>
	protected static void AppendAttribute(string name, string value, XmlNode parentNode, XmlDocument xmlDoc)
	{
		if (string.IsNullOrEmpty(value))
		{
			return;
		}

		XmlAttribute attribute = xmlDoc.CreateAttribute(name);
		attribute.InnerText = value;
		parentNode.Attributes.Append(attribute);
	}

	internal delegate byte[] GetDataDelegate();
}
