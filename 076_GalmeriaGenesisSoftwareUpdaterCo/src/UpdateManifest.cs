/*
 * Models the update manifest XML: versions, brand fields, localized descriptions and messages,
 * blocking applications, and the download and installation jobs. XmlSerializer maps the public
 * properties to and from XML. Objects loaded by XmlToUpdateManifest are marked as not new, while
 * objects built through the constructors stay new. ValidateXmlAgainstSchema checks raw text
 * against the schema embedded in the assembly, separately from deserialization. Equality and
 * hashing consider only the two jobs and the two version strings, and Clone deep-copies only the
 * two jobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Globalization;
using System.IO;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Reflection;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
    /// <summary>
    /// Deserialization expects the root UpdateManifest element in this namespace. A root in any
    /// other namespace fails, and XmlToUpdateManifest reports that as UpdateManifestException.
    /// </summary>
    [Serializable]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.galmeria.com/xml/2012/06/25/updatemanifest.xsd")]
    [XmlRootAttribute(Namespace = "http://www.galmeria.com/xml/2012/06/25/updatemanifest.xsd", IsNullable = false)]
    public class UpdateManifest : ICloneable
    {
        private string version;
        private string minimumVersion;
        private string applicationName;
        private string manufacturer;
        private string privateLabel;
        private string customer;
        private List<BlockingApplication> blockingApplications;
        private List<Description> descriptions;
        private List<Message> messages;
        private string installSize;

        private string algorithm;

        private DownloadJob downloadJob;

        private FileInstallationJob installationJob;

        /// <summary>
        /// Not serialized. The parameterless constructor sets it to true, which also happens during
        /// deserialization, and XmlToUpdateManifest then sets it to false.
        /// </summary>
        [XmlIgnoreAttribute]
        public bool IsNew { get; private set; }

        public UpdateManifest()
        {
            version = "0.0.0.0";
            IsNew = true;
        }

        public UpdateManifest(string newVersion, string newMinimumVersion, DownloadJob newDownloadJob, FileInstallationJob installJob)
            : this()
        {
            version = newVersion;
            minimumVersion = newMinimumVersion;
            downloadJob = newDownloadJob;
            installationJob = installJob;
        }

        /// <summary>
        /// ToList copies descriptions and messages into new lists, so null arguments throw
        /// ArgumentNullException. blockingApplications is stored as passed. installSize is kept as
        /// invariant-culture text through InstallSizeValue.
        /// </summary>
        public UpdateManifest(string newVersion, string newMinimumVersion, string applicationName, string manufacturer, string customer, IEnumerable<Description> descriptions,
            IEnumerable<Message> messages, uint installSize, DownloadJob newDownloadJob, FileInstallationJob installJob, List<BlockingApplication> blockingApplications)
            : this(newVersion, newMinimumVersion, newDownloadJob, installJob)
        {
            this.applicationName = applicationName;
            this.descriptions = descriptions.ToList();
            this.messages = messages.ToList();
            this.blockingApplications = blockingApplications;
            this.InstallSizeValue = installSize;
            this.manufacturer = manufacturer;
            this.customer = customer;
        }

        /// <summary>
        /// Serializes through UpdateManifestToXml and writes the result to the file at path. Only
        /// ArgumentNullException is translated here. Serialization errors already arrive as
        /// UpdateManifestException, and I/O errors from XmlWriter.Create propagate.
        /// </summary>
        public void Save(string path)
        {
            try
            {
                IXPathNavigable doc = UpdateManifest.UpdateManifestToXml(this);
                using (XmlWriter writer = XmlWriter.Create(path))
                {
                    XPathNavigator xmlDoc = doc.CreateNavigator();
                    xmlDoc.WriteSubtree(writer);
                    writer.Flush();
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new UpdateManifestException("Error in path to UpdateManifest.", ex);
            }
        }

        /// <summary>
        /// Lookup order among messages of the given type: exact, case-sensitive language match;
        /// then "en-GB" ignoring case; then the first message of that type. Returns null if there
        /// is no match or Messages is null. Example: messages ("da", Warning) and ("en-gb",
        /// Warning), asked for ("de", "Warning"), returns the "en-gb" text.
        /// </summary>
        public string FindMessage(string language, string type)
        {
            if (Messages == null)
                return null;

            var typeMatches = Messages.Where(t => t.MessageType == type).ToList();
                        
            Message matchedMessage = typeMatches.FirstOrDefault(d => d.Language == language);
            if(matchedMessage != null)
                return matchedMessage.Value;

            // SingleOrDefault throws InvalidOperationException if two messages of this type both
            // carry "en-GB".
            matchedMessage = typeMatches.SingleOrDefault(d => d.Language != null && d.Language.Equals("en-GB",StringComparison.OrdinalIgnoreCase));
            if (matchedMessage != null)
                return matchedMessage.Value;

            return typeMatches.FirstOrDefault()?.Value;
        }
       
        #region PUBLIC_PROPERTIES

        [XmlElement]
        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        [XmlElement]
        public string MinimumVersion
        {
            get
            {
                return this.minimumVersion;
            }
            set
            {
                this.minimumVersion = value;
            }
        }

        
        [XmlElement]
        public string Manufacturer
        {
            get
            {
                return this.manufacturer;
            }
            set
            {
                this.manufacturer = value;
            }
        }

        
        [XmlElement]
        public string PrivateLabel
        {
            get
            {
                return this.privateLabel;
            }
            set
            {
                this.privateLabel = value;
            }
        }

        
        /// <summary>
        /// With IsNullable false, a null Customer is left out of the XML instead of being written
        /// as a nil element.
        /// </summary>
        [XmlElementAttribute(IsNullable = false)]
        public string Customer
        {
            get
            {
                return this.customer;
            }
            set
            {
                this.customer = value;
            }
        }

        [XmlElement]
        public string ApplicationName
        {
            get
            {
                return this.applicationName;
            }
            set
            {
                this.applicationName = value;
            }
        }

        
        /// <summary>
        /// A null list writes no BlockingApplications element at all.
        /// </summary>
        [XmlArray("BlockingApplications", IsNullable = false)]
        [XmlArrayItem("BlockingApplication")]
        public List<BlockingApplication> BlockingApplications
        {
            get
            {
                return blockingApplications;
            }
            set
            {
                blockingApplications = value;
            }
        }


        
        [XmlArray("Descriptions")]
        [XmlArrayItem("Description")]
        public List<Description> Descriptions
        {
            get
            {
                return this.descriptions;
            }
            set
            {
                this.descriptions = value;
            }
        }

        
        [XmlArray("Messages", IsNullable = false)]
        [XmlArrayItem("Message")]
        public List<Message> Messages
        {
            get
            {
                return this.messages;
            }
            set
            {
                this.messages = value;
            }
        }

        
        /// <summary>
        /// The XML carries the size as text. InstallSizeValue is its numeric form.
        /// </summary>
        [XmlElement]
        public string InstallSize
        {
            get
            {
                return this.installSize;
            }
            set
            {
                this.installSize = value;
            }
        }


        
        /// <summary>
        /// A null text gives 0. Example: "1048576" gives 1048576. Non-numeric or empty text throws
        /// FormatException, and values above uint.MaxValue throw OverflowException.
        /// </summary>
        [XmlIgnore]
        public uint InstallSizeValue
        {
            get
            {
                if (this.installSize == null)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToUInt32(this.installSize, CultureInfo.InvariantCulture);
                }
            }
            set
            {
                this.installSize = value.ToString(CultureInfo.InvariantCulture);
            }
        }
              
        [XmlElementAttribute("Algorithm", IsNullable = false)]
        public string Algorithm
        {
            get
            {
                return this.algorithm;
            }
            set
            {
                this.algorithm = value;
            }
        }

        
        [XmlElement]
        public DownloadJob DownloadJob
        {
            get
            {
                return this.downloadJob;
            }
            set
            {
                this.downloadJob = value;
            }
        }

        
        [XmlElement]
        public FileInstallationJob InstallationJob
        {
            get
            {
                return this.installationJob;
            }
            set
            {
                this.installationJob = value;
            }
        }

        #endregion PUBLIC_PROPERTIES

        #region PUBLIC METHODS

        /// <summary>
        /// Copies the navigator's whole document into a memory stream, then deserializes it from
        /// there.
        /// </summary>
        public static UpdateManifest XmlToUpdateManifest(IXPathNavigable doc)
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    XmlWriterSettings xmlSettings = new XmlWriterSettings
                    {
                        NewLineHandling = NewLineHandling.Entitize
                    };
                    using (XmlWriter writer = XmlWriter.Create(memoryStream, xmlSettings))
                    {
                        XPathNavigator nav = doc.CreateNavigator();
                        // MoveToRoot makes the whole document get written even if the navigator
                        // was placed on a child node.
                        nav.MoveToRoot();
                        writer.WriteNode(nav, true);
                    }

                    // The stream must be rewound, or the serializer would start reading at its
                    // end.
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    var serializer = new XmlSerializer(typeof(UpdateManifest));
                    var manifest = (UpdateManifest)serializer.Deserialize(memoryStream);
                    manifest.IsNew = false;
                    // An empty Descriptions list becomes null after loading, so callers must
                    // handle a null list; a Descriptions list already null after
                    // deserialization stays null.
                    if (manifest.Descriptions != null && manifest.Descriptions.Count == 0)
                        manifest.Descriptions = null;

                    return manifest;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including malformed XML and a wrong root, is wrapped in this one
                // exception type.
                throw new UpdateManifestException("Error when deserializing update manifest.", ex);
            }
        }

        /// <summary>
        /// The XNode overload takes the LINQ to XML navigator and goes through the same path.
        /// </summary>
        public static UpdateManifest XmlToUpdateManifest(XNode doc)
        {
            return XmlToUpdateManifest(doc.CreateNavigator());
        }

        /// <summary>
        /// Same serialization as UpdateManifestToXml, with the Config namespaces, but loaded into
        /// an XDocument.
        /// </summary>
        public static XDocument UpdateManifestToXmlDocument(UpdateManifest manifest)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(UpdateManifest));
                    serializer.Serialize(stream, manifest, Config.SoftwareUpdaterNamespaces);

                    stream.Seek(0, SeekOrigin.Begin);

                    var xmlDoc = XDocument.Load(stream);
                    return xmlDoc;
                }
            }
            catch (Exception ex)
            {
                throw new UpdateManifestException("Error when serializing update manifest.", ex);
            }
        }

        /// <summary>
        /// Serialize an UpdateManifest instance into XPathDocument.
        /// </summary>
        public static IXPathNavigable UpdateManifestToXml(UpdateManifest manifest)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(UpdateManifest));
                    serializer.Serialize(stream, manifest, Config.SoftwareUpdaterNamespaces);

                    stream.Seek(0, SeekOrigin.Begin);

                    // XPathDocument reads the whole stream in its constructor, so disposing the
                    // stream afterwards leaves the returned document usable.
                    var xmlDoc = new XPathDocument(stream);
                    return xmlDoc;
                }
            }
            catch (Exception ex)
            {
                throw new UpdateManifestException("Error when serializing update manifest.", ex);
            }
        }

        /// <summary>
        /// Parse the update manifest XD string and validate it against the current schema (under SoftwareUpdater.Common\Validation\updatemanifest.xsd) 
        /// </summary>
        /// <param name="rawXml"></param>
        public static void ValidateXmlAgainstSchema(string rawXml)
        {
            using (StringReader xmlStringReader = new StringReader(rawXml))
            {
                XmlDocument xmlDocInMemory = new XmlDocument();
                // With no resolver, loading does not fetch external references.
                xmlDocInMemory.XmlResolver = null;
                var nsmgr = new XmlNamespaceManager(xmlDocInMemory.NameTable);
                xmlDocInMemory.Load(xmlStringReader);
                
                // GetManifestResourceStream returns null when no embedded resource has this exact
                // name.
                using (Stream stream = Assembly.GetAssembly(typeof(UpdateManifest)).GetManifestResourceStream("Galmeria.Genesis.SoftwareUpdater.Common.Validation.updatemanifest.xsd"))
                {

                    XmlSchema updateManifestSchema = XmlSchema.Read(stream, null);

                    xmlDocInMemory.Schemas.Add(updateManifestSchema);

                    // A document node's NamespaceURI is empty, so the prefix "um" is mapped
                    // whenever the schema has a target namespace.
                    if (xmlDocInMemory.NamespaceURI != updateManifestSchema.TargetNamespace)
                    {
                        nsmgr.AddNamespace("um", updateManifestSchema.TargetNamespace);
                    }

                    XmlNode xmlRoot = xmlDocInMemory.SelectSingleNode("um:UpdateManifest", nsmgr);
                    // Validation starts at the selected root element. Errors throw out of
                    // ValidationHandler, so the first error ends validation.
                    xmlDocInMemory.Validate(ValidationHandler, xmlRoot);
                }
            }
        }

        static void ValidationHandler(object sender, ValidationEventArgs args)
        //Throw on errors, log warnings.
        {
            // Warnings are logged at Level1Error and validation continues. Only errors end it.
            if (args.Severity == XmlSeverityType.Error)
            {
                throw args.Exception;
            }
            LogHandler.Instance.AddError(LogLevel.Level1Error, string.Format(CultureInfo.CurrentCulture, "UpdateManifest validation warning: {0}", args.Message), args.Exception);  
        }

        public override bool Equals(object obj)
        {
            // The same reference counts as equal at once. Other fields, such as messages or the
            // application name, are not compared.
            if (base.Equals(obj))
            {
                return true;
            }

            var manifest = obj as UpdateManifest;
            if (manifest == null)
            {
                return false;
            }

            bool equals = true;
            equals = equals && downloadJob.Equals(manifest.downloadJob);
            equals = equals && installationJob.Equals(manifest.installationJob);
            equals = equals && version.Equals(manifest.version);
            equals = equals && minimumVersion.Equals(manifest.minimumVersion);

            return equals;
        }

        public override int GetHashCode()
        {
            // Hashes the same four fields that Equals compares, so equal manifests get equal hash
            // codes.
            return HashHelper.CombineHashCodes(
                downloadJob, 
                installationJob, 
                version, 
                minimumVersion);
        }

        public override string ToString()
        {
            // Returns the serialized XML text. A serialization failure surfaces as
            // UpdateManifestException.
            return UpdateManifestToXml(this).CreateNavigator().OuterXml;
        }
        #endregion PUBLIC METHODS

        #region ICLONEABLE IMPLEMENTATION

        
        public object Clone()
        {
            // MemberwiseClone shares the descriptions, messages and blocking-application lists
            // with the original. Only the two jobs get their own copies, through their Clone
            // methods.
            UpdateManifest clonedObj = (UpdateManifest)this.MemberwiseClone();
            clonedObj.DownloadJob = (DownloadJob)this.downloadJob.Clone();
            clonedObj.InstallationJob = (FileInstallationJob)this.installationJob.Clone();
            return clonedObj;
        }
        #endregion ICLONEABLE IMPLEMENTATION
    }
    
}
