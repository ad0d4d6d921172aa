/*
 * Loads the Evteno data provider settings from an XML file in the assembly's folder, checks it
 * against an XSD schema embedded as a resource, and copies its four string settings into this
 * instance. Load drives the flow: it finds the folder, reads the file, calls Validate, then
 * Deserialize. Validate only records the outcome in a flag and a logged warning, so
 * deserialization still runs when schema errors were found. The folder path is a static field, so
 * it is worked out once and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider
{
    [Serializable]
    public class EvtenoConfiguration
    {
        public string EvtenoServerAddress { get; set; }
        public string NoahServerName { get; set; }
        public string CertHash { get; set; }
        public string CertValidation { get; set; }

        /// <summary>
        /// Load sets both flags, so a caller can tell a missing file from one that failed the
        /// schema check.
        /// </summary>
        [NonSerialized] internal bool ConfigurationFileExists;
        internal bool ConfigurationFileValid;
        private static string SchemaFileName = "EvtenoDataProviderConfig-schema.xsd";
        private const string ConfigFileName = "EvtenoDataProviderConfig.xml";
        private static string directory = string.Empty;
        private ILogging log;

        internal EvtenoConfiguration(ILogging logging)
        {
            log = logging;
        }

        /// <summary>
        /// An instance made here has no logger, so Validate's warning is skipped by the
        /// null-conditional call.
        /// </summary>
        internal EvtenoConfiguration()
        {
        }

        internal void Load()
        {
            ConfigurationFileExists = false;
            EvtenoConfiguration ConfigXML = null;
            if (string.IsNullOrEmpty(directory))
            {
                // The settings file is looked up beside the assembly that defines this type, not
                // in the working directory.
                directory = Path.GetDirectoryName(typeof(EvtenoConfiguration).Assembly.Location);
            }
            string ConfigPath = Path.Combine(directory, ConfigFileName);
            if (File.Exists(ConfigPath))
            {
                ConfigurationFileExists = true;
                string file = null;
                using (var sr = new StreamReader(ConfigPath))
                {
                    file = sr.ReadToEnd();
                }

                Validate(file);

                ConfigXML = Deserialize(file);

                // When the file is missing, the properties keep whatever values they already held.
                if (ConfigXML != null)
                {
                    this.EvtenoServerAddress = ConfigXML.EvtenoServerAddress;
                    // Tabs, newlines and spaces are removed even inside the value, so "
                    // host:443\n" becomes "host:443"; carriage returns are left in place.
                    this.EvtenoServerAddress = EvtenoServerAddress?.Replace("\t", "").Replace("\n", "").Replace(" ", "");

                    this.NoahServerName = ConfigXML.NoahServerName;
                    this.NoahServerName = NoahServerName?.Replace("\t", "").Replace("\n", "").Replace(" ", "");

                    this.CertHash = ConfigXML.CertHash;
                    this.CertHash = CertHash?.Replace("\t", "").Replace("\n", "").Replace(" ", "");

                    this.CertValidation = ConfigXML.CertValidation;
                    this.CertValidation = CertValidation?.Replace("\t", "").Replace("\n", "").Replace(" ", "");
                }
            }
        }

        private static EvtenoConfiguration Deserialize(string xmlString)
        {
            EvtenoConfiguration conf = null;
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(EvtenoConfiguration));
            using (TextReader reader = new StringReader(xmlString))
            {
                conf = (EvtenoConfiguration)xmlSerializer.Deserialize(reader);
            }

            return conf;
        }

        private void Validate(string xmlString)
        {
            ConfigurationFileValid = false;
            // Load from embedded resource
            List<string> errorList = new List<string>();
            string schemaText = null;
            // Takes the first embedded resource whose name contains the schema file name, since
            // resource names carry a namespace prefix.
            string filePath = typeof(EvtenoConfiguration).Assembly.GetManifestResourceNames()
                                   .FirstOrDefault(s => s.Contains(SchemaFileName));
            using (var sr = new StreamReader(typeof(EvtenoConfiguration).Assembly.GetManifestResourceStream(filePath)))
            {
                schemaText = sr.ReadToEnd();
            }

            XDocument xDoc = XDocument.Parse(xmlString);
            XmlSchemaSet schema = new XmlSchemaSet();
            using (TextReader reader = new StringReader(schemaText))
            {
                // The schema is registered for the empty target namespace, matching config files
                // whose elements have no namespace.
                schema.Add("", XmlReader.Create(reader));
            }

            // The handler collects every message instead of throwing, so all schema errors appear
            // together in a single warning.
            xDoc.Validate(schema, (o, e) =>
                {
                    errorList.Add(e.Message);
                }
            );

            if (errorList != null && errorList.Count > 0)
            {
                log?.Warn("Validation error in file {0}: {1}", ConfigFileName, string.Join(";", errorList));
            }
            else
            {
                // The file counts as valid only when the handler recorded no errors.
                ConfigurationFileValid = true;
            }
        }
    }
}
