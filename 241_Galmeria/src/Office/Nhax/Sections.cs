/*
 * Defines the blob sections of an NHAX file and how each is turned into bytes and back. There is a
 * binary root section holding three stream offsets, an XML client directory whose entries point at
 * per-client sections by offset, compressed XML client sections parsed on demand, and an XML user
 * section. Each section fills Data in Serialize and parses Data in Deserialize. The reading paths
 * save and restore the shared input stream position, so following a client offset does not disturb
 * the reader.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;
using System.Xml.XPath;


namespace Galmeria.Office.Nhax
{
	#region ClientDirectoryEntry class
	internal class ClientDirectoryEntry : IClientDirectoryEntry
	{
		// strings get some overhead for size information
		private const int MaxByteSizeClientNo = 21;
		private const int MaxByteSizeFirstName = 31;
		private const int MaxByteSizeLastName = 31;
		private const int MaxByteSizeBirthday = 9;
		/// <summary>
		/// UnspecifiedDate marks a missing birthday, and SerializeInto leaves out the BirthDate
		/// attribute while the value is still this marker.
		/// </summary>
		private DateTime birthday = Constants.UnspecifiedDate;
        private ClientSection clientSection;

		public string ClientNo { get; set;  }

		public string FirstName { get; set; }

		public string LastName { get; set; }

        public string Guid { get; set; }

        public DateTime Birthday
		{ 
			get => birthday;
			set => birthday = value;
		}

		public long ClientSectionOffset { get; set; }

        /// <summary>
        /// Created on first access, so a freshly built entry always has a section to fill; the
        /// reading path replaces it in Deserialize.
        /// </summary>
        public IClientSection ClientSection
        {
            get
            {
                if (clientSection == null)
                {
                    clientSection = new ClientSection();
                }
                return clientSection;
            }
        }

        public void Deserialize(XmlElement xmlElement, Stream stream, IList<INoahFileImportError> errors)
        {
            try
            {
                // PatientNo is read without a null check, so every Patient element is expected to
                // carry it. The name and GUID attributes fall back to empty strings.
                this.ClientNo = xmlElement.Attributes["PatientNo"].Value;
                this.FirstName = xmlElement.Attributes["FirstName"] != null ? xmlElement.Attributes["FirstName"].Value : string.Empty;
                this.LastName = xmlElement.Attributes["LastName"] != null ? xmlElement.Attributes["LastName"].Value : string.Empty;
                this.Guid = xmlElement.Attributes["PatientGUID"] != null ? xmlElement.Attributes["PatientGUID"].Value : string.Empty;
                this.Birthday = NoahAction.GetDateAttribute(xmlElement, "BirthDate");

                // An offset that does not parse leaves ClientSectionOffset unchanged, which is 0
                // for a new entry.
                if (long.TryParse(xmlElement.Attributes["PatientRecordOffset"].Value, out var value))
                {
                    this.ClientSectionOffset = value;
                }

                // The directory is still being walked from the same stream, so the position is put
                // back after the client section is built at its offset.
                var origPosition = stream.Position;

                stream.Position = ClientSectionOffset;

                clientSection = new ClientSection(stream);

                stream.Position = origPosition;
            }
            catch (XmlException)
            {
                // Only XmlException becomes an error entry here; other exceptions propagate to the
                // directory's Deserialize.
                errors.Add(new NoahFileImportError("ImportError_NoahAction"));
            }
        }

        public void SerializeInto(XmlDocument document, XmlElement parent)
        {
            var node = document.CreateElement("Patient");
            parent.AppendChild(node);

            node.SetAttribute("PatientNo", ClientNo);
            node.SetAttribute("FirstName", FirstName);
            node.SetAttribute("LastName", LastName);

            // The GUID attribute is written only when a value is set.
            if (Guid != null)
            {
                node.SetAttribute("PatientGUID", Guid);
            }


            if (Birthday != Constants.UnspecifiedDate)
            {
                node.SetAttribute("BirthDate", Birthday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }

            // Written with invariant culture, so 4096 becomes "4096", which Deserialize reads back
            // into ClientSectionOffset.
            node.SetAttribute("PatientRecordOffset", ClientSectionOffset.ToString(CultureInfo.InvariantCulture));
        }
	}
    #endregion

    #region ClientDirectory class

    /// <summary>
    /// Holds the patient entries as one XML document. The stream constructor is used for reading,
    /// and the parameterless one, which sets SectionType, is used for writing.
    /// </summary>
    internal class ClientDirectorySection : NoahFileBlob, IClientDirectorySection
	{
		// Constructors

		public ClientDirectorySection(Stream stream) : base(stream)
		{
            Init();
		}

		public ClientDirectorySection()
		{
			SectionType = SectionType.ClientDirectory;
            Init();
		}

        private void Init()
        {
            ClientDirectoryEntries = new List<IClientDirectoryEntry>();
        }

		public IList<IClientDirectoryEntry> ClientDirectoryEntries { get; private set;}

		public override void Deserialize(IList<INoahFileImportError> errors)
		{
			try
			{
				var doc = new XmlDocument();
				var originalPosition = InputStream.Position;
				InputStream.Position = PositionInStream;
                using (var ms = new MemoryStream(Data.ToArray()))
                {
                    doc.Load(ms);
                }

                // The Patients element may sit anywhere in the document, but only its direct
                // Patient children become entries. Without a Patients element the list stays
                // empty.
                var patientsNode = doc.SelectSingleNode("//Patients");
                if (patientsNode != null)
                {
                    var patientNodes = patientsNode.SelectNodes("Patient");
                    foreach (XmlElement element in patientNodes)
                    {
                        var clientDirectoryEntry = new ClientDirectoryEntry();
                        // Each entry also builds its client section from InputStream at the offset
                        // it reads.
                        clientDirectoryEntry.Deserialize(element, InputStream, errors);
                        ClientDirectoryEntries.Add(clientDirectoryEntry);
                    }
                }

                InputStream.Position = originalPosition;
			}
			catch (Exception e)
			{
				// Any failure here, including one raised while reading an entry, is rethrown as
				// NoahFileException with the original exception inside it.
				throw new NoahFileException("The data just uncompressed is not valid XML", e);
			}
		}

		public override void Serialize()
		{
			var xmlDocument = new XmlDocument();
			var rootElement = xmlDocument.CreateElement("Patients");
			xmlDocument.AppendChild(rootElement);

			// Entries must be ClientDirectoryEntry instances, because the cast throws for any
			// other IClientDirectoryEntry implementation.
			for (int i = 0; i < ClientDirectoryEntries.Count; i++)
			{
				((ClientDirectoryEntry)ClientDirectoryEntries[i]).SerializeInto(xmlDocument, rootElement);
			}

            using (var ms = new MemoryStream())
            {
                // The text encoding comes from EnvironmentConfiguration, so the written bytes
                // follow that setting.
                var settings = new XmlWriterSettings { Encoding = EnvironmentConfiguration.Instance.Encoding };
                var xmlDataWriter = XmlWriter.Create(ms, settings);

                xmlDocument.Save(xmlDataWriter);
                ms.Flush();
                Data = ms.ToArray();
            }
		}
	}
	#endregion

	#region ClientSection class
	internal class ClientSection : NoahFileBlob, IClientSection
	{
		#region Private Fields
		private NoahClient client;
		#endregion

		#region Constructors
		/// <summary>
		/// Sections built for writing are flagged as compressed; the stream constructor sets
		/// neither field here.
		/// </summary>
		public ClientSection()
		{
			SectionType = SectionType.Client;
			IsCompressed = true;
		}

		public ClientSection(Stream stream) : base(stream)
		{
		}

		#endregion

		#region Public Properties
		public INoahClient Client
		{
			// Reading Client parses Data on first access and discards any errors, since this
			// getter has no list to report them to. After ReleaseCache it parses again.
			get
			{
				if (client == null)
				{
					Deserialize(new List<INoahFileImportError>());
				}

				return client;
			}

			internal set
			{
				client = (NoahClient)value;
			}
		}
        #endregion Public Properties

        #region Methods
        public override void Deserialize(IList<INoahFileImportError> errors)
		{
			try
			{
				if(client == null)
				{
					// The client gets a delegate instead of the bytes themselves, so it can fetch
					// Data later; each call builds a new array from Data.
					client = new NoahClient {GetData = () => Data.ToArray()};
				}

				var doc = new XmlDocument();
				var originalPosition = InputStream.Position;
				InputStream.Position = PositionInStream;

                using (var ms = new MemoryStream(Data.ToArray()))
                {
                    doc.Load(ms);
                }

                client.LoadPublicProperties(doc);


				InputStream.Position = originalPosition;
			}
			catch (Exception e)
			{
				throw new NoahFileException("The data just uncompressed is not valid XML", e);
			}
		}

		public override void Serialize()
		{
			// Requires client to have been set already, as the writer does through the Client
			// setter before calling this.
			var doc = client.SerializeAsXml();
            using (var ms = new MemoryStream())
            {
                var settings = new XmlWriterSettings { Encoding = EnvironmentConfiguration.Instance.Encoding };
                var xmlDataWriter = XmlWriter.Create(ms, settings);
                doc.Save(xmlDataWriter);
                ms.Flush();
                Data = ms.ToArray();
            }
		}

		public override bool ReleaseCache()
		{
			// The parsed client is dropped only when the base class reports that it released its
			// cache.
			if (base.ReleaseCache())
			{
				client = null;

				return true;
			}

			return false;
		}
		#endregion
	}
	#endregion

	#region RootSection class
	/// <summary>
	/// A binary header with a fixed layout of four Int64 values, 32 bytes in all: the magic number,
	/// then the client directory, user and misc offsets.
	/// </summary>
	internal class RootSection : NoahFileBlob
	{
		#region Private Fields
		private const long MagicNumerHeader = 0xAABBCCDD009988L;
		#endregion
		#region Public Properties
		public long ClientDirectoryOffset { get; set; }

		public long UserOffset { get; set; }
		
		public long MiscOffset { get; set; }

		#endregion

		#region Constructors
		public RootSection()
		{
			SectionType = SectionType.Root;
		}

		public RootSection(Stream stream) : base(stream)
		{
		}

		#endregion

		#region Methods
		public override void Deserialize(IList<INoahFileImportError> errors)
		{
			using(var ms = new MemoryStream(Data.ToArray()))
			{
				using(var reader = new BinaryReader(ms))
				{
					var magicNumber = reader.ReadInt64();

					// A different first value means the data is not an NHAX root section, and
					// reading stops with NoahFileException before any offset is used.
					if (magicNumber != MagicNumerHeader)
					{
						throw new NoahFileException("Nhax file has wrong header");
					}

					ClientDirectoryOffset = reader.ReadInt64();
					UserOffset = reader.ReadInt64();
					MiscOffset = reader.ReadInt64();
				}
			}
		}

		public override void Serialize()
		{
			using (var ms = new MemoryStream())
			{
				// The write order must match the read order in Deserialize, because the offsets
				// are told apart only by their position.
				using (var writer = new BinaryWriter(ms))
				{
					writer.Write(MagicNumerHeader);
					writer.Write(ClientDirectoryOffset);
					writer.Write(UserOffset);
					writer.Write(MiscOffset);
					writer.Flush();

					Data = ms.ToArray();
				}
			}
		}
		#endregion
	}
    #endregion

    #region UsersSection class
    public class UserSection : NoahFileBlob, IUserSection
    {
        private XmlDocument rawXml;
        #region Constructors
        public UserSection()
        {
            SectionType = SectionType.User;
        }

		public UserSection(Stream stream) : base(stream)
		{

        }

        #endregion

        #region Methods
        public override void Deserialize(IList<INoahFileImportError> errors)
        {
            // Replaces any earlier document with the one stored in Data.
            rawXml = new XmlDocument();
            using (var ms = new MemoryStream(Data.ToArray()))
            {
                rawXml.Load(ms);
            }
        }

        public override void Serialize()
        {
            // Saves whatever RawXml returns, so a section that was never deserialized writes the
            // placeholder document from InitRawXml.
            using (var ms = new MemoryStream())
            {
                ((XmlDocument)RawXml).Save(ms);
                ms.Flush();
                var data = ms.ToArray();
                Data = data;
            }
        }

        #endregion

        #region Public Properties

        public IXPathNavigable RawXml
        {
            get
            {
                // Built lazily, so a section read from a file returns its loaded document, while a
                // new one gets a default document with a single user.
                if (rawXml == null)
                {
                    InitRawXml();
                }

                return rawXml;
            }
        }

        private void InitRawXml()
        {
            rawXml = new XmlDocument();
            rawXml.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><Users><User><Initials>ABC</Initials><Name>ABC</Name><UserName>ABC</UserName></User></Users>");
        }

        #endregion
    }
    #endregion
}
