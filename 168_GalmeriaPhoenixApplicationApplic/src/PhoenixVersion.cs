namespace Galmeria.Phoenix.Application.ApplicationCore
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml.Linq;

    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Implements the service for accessing the Phoenix version
    /// </summary>
    [Export(typeof(IPhoenixVersion), IsSingleton = true)]
    public class PhoenixVersion : IPhoenixVersion
    {
        private const string Expire = "Expire.json";
        private const string ApplicationVersion = "ApplicationVersion.xml";
        private const string ApplicationVersionRoot = "ApplicationVersion";

        private Lazy<DateTime> expiryDate;

        private static string ExpirePath => Path.Combine(AppContext.BaseDirectory, Expire);

        private static string ApplicationVersionPath => Path.Combine(AppContext.BaseDirectory, ApplicationVersion);

        /// <summary>
        /// Lazy, so the file is read once per instance; later edits to the file are not picked up.
        /// A configured location that does not exist silently falls back to the file beside the
        /// application.
        /// </summary>
        private Lazy<XDocument> versionDocument = new Lazy<XDocument>(() =>
        {
            string applicationVersionLocation = ConfigurationManager.AppSettings["ApplicationVersionLocation"];
            if (!string.IsNullOrEmpty(applicationVersionLocation) && File.Exists(applicationVersionLocation))
            {
                // Load errors such as malformed XML are not caught; they surface from Version or
                // PatchVersion and are rethrown on every later access to Value.
                return XDocument.Load(applicationVersionLocation);
            }

            if (File.Exists(ApplicationVersionPath))
            {
                return XDocument.Load(ApplicationVersionPath);
            }

            return null;
        });

        [ImportingConstructor]
        public PhoenixVersion()
        {
            // DateTime.MaxValue.Date means no expiry, which is why HasExpiryDate compares against
            // that value.
            this.expiryDate = new Lazy<DateTime>(() => DateTime.MaxValue.Date);
        }

        /// <summary>
        /// Creates an MD5 hash from a string
        /// </summary>
        /// <param name="input"></param>
        /// <returns>MD5 hash as hexadecimal string</returns>
        private static string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the XML-version of the Application.
        /// </summary>
        /// <remarks>
        /// ApplicationVersion.xml format:
        /// <!--<ApplicationVersion>
        /// <ProductId>The GUID of the product to be uniquely identified</ProductId>
        /// <ProductVersion>
        /// <Major>:..</Major>
        /// <Minor>:..</Minor>
        /// <Build>:..</Build>
        /// <Revision>:..(Optional)</Revision>
        /// </ProductVersion>
        /// <PatchVersion>Seq.[Git hash]</PatchVersion>
        /// </ApplicationVersion>-->
        /// </remarks>
        public string Version
        {
            get
            {
                XDocument xmlDocument = this.versionDocument.Value;
                if (xmlDocument == null)
                {
                    // Without the XML file, the assembly version of this class is reported
                    // instead.
                    return this.GetType().Assembly.GetName().Version.ToString();
                }

                return FromXmlToVersion(xmlDocument.Element(XNamespace.None + ApplicationVersionRoot)?.Element("ProductVersion"));
            }
        }

        public static string FromXmlToVersion(XElement element)
        {
            var revision = element?.Element("Revision")?.Value;
            if (!string.IsNullOrEmpty(revision))
            {
                revision = "." + revision;
            }

            // Missing elements become empty parts rather than errors: no ProductVersion element
            // gives "..".
            return element?.Element("Major")?.Value + "." +
                          element?.Element("Minor")?.Value + "." +
                          element?.Element("Build")?.Value + revision;
        }

        /// <summary>
        /// Gets the Core version of the Application.
        /// </summary>
        public string PatchVersion
        {
            get
            {
                XDocument xmlDocument = this.versionDocument.Value;
                if (xmlDocument != null)
                {
                    // Can return null when the element is missing, but empty when there is no file
                    // at all.
                    return xmlDocument.Element(XNamespace.None + ApplicationVersionRoot)?.Element("PatchVersion")?.Value;
                }

                return string.Empty;
            }
        }

        /// <inheritdoc />
        public string MarketVersion { get { return "2025.1"; } }

        /// <inheritdoc />
        public string[] ShortMarketVersionSplit
        {
            get
            {
                // For example "25.1" splits into "25" and "1".
                if (!string.IsNullOrEmpty(ShortMarketVersion))
                {
                    return ShortMarketVersion.Split('.');
                }

                return Array.Empty<string>();
            }
        }

        /// <inheritdoc />
        public string TitleMarketVersion
        {
            get
            {
                // TitleInfo takes precedence over MarketVersion whenever it is non-empty.
                if (!string.IsNullOrEmpty(TitleInfo))
                {
                    return TitleInfo;
                }

                return this.MarketVersion;
            }
        }

        /// <inheritdoc />
        public DateTime ExpiryDate => expiryDate.Value;

        /// <inheritdoc />
        public bool HasExpiryDate => ExpiryDate.Date != DateTime.MaxValue.Date;

        /// <summary>
        /// Gets or sets the version number of the application to be shown
        /// </summary>
        /// <remarks>
        /// This should be changed in release branches
        /// </remarks>
        private const string ShortMarketVersion = "25.1";

        /// <summary>
        /// Gets or sets the number of the integration point in the format "##-L#",
        /// where ## is release year and L is the letter of the release and 1 is the integration point number.
        /// </summary>
        private const string TitleInfo = "";
    }
}
