namespace Galmeria.Genesis.SoftwareUpdater.VersionManager
{
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Security;
    using System.ServiceModel;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.XPath;
    using Galmeria.Genesis.SoftwareUpdater.Common;
    using Galmeria.Genesis.SoftwareUpdater.VersionManager.UpdateService;

    /// <summary>
    /// Poll for new update and returns a Manifest that tells the SoftwareUpdater client what to do.
    /// In case of a reinstall, the manifest will only contain the relevant file and no download job.
    /// If there is no new version a null value will be returned.
    /// </summary>
    public class VersionManager : IVersionManager
    {
        /// <summary>
        /// Reference to the UpdateWS
        /// </summary>
        private IUpdateService updateServiceProxy;

        /// <summary>
        /// Reference to LogHandler
        /// </summary>
        private ILogHandler logHandler;

        /// <summary>
        /// Initializes a new instance of the VersionManager class
        /// </summary>
        /// <param name="updateService">Class used to communicate with web service</param>
        /// <param name="newLogHandler">Class used to log errors and status</param>
        public VersionManager(IUpdateService updateService, ILogHandler newLogHandler)
        {
            this.updateServiceProxy = updateService;
            this.logHandler = newLogHandler;
            // Only the concrete WCF client gets its address rewritten; any other IUpdateService
            // implementation keeps whatever endpoint it already has.
            UpdateWebServiceClient client = this.updateServiceProxy as UpdateWebServiceClient;
            if (client != null)
            {
                client.Endpoint.Address = new EndpointAddress(string.Format(CultureInfo.InvariantCulture, "{0}{1}", Config.LookupWebserver(), "/UpdateWebService.svc"));
            }            
        }

        /// <summary>
        /// Checks whether there is a new update for this client. Works by performing a web request with a SoapHeader as parameters
        /// </summary>
        /// <param name="updateRequest">A UpdateRequest specifying current machines status</param>
        /// <param name="clientId">This clients ClientId</param>
        /// <returns>An xml manifest containing the information for the client on how to perform the update, or null if no update is available</returns>
        public UpdateManifest CheckForUpdate(UpdateRequest updateRequest, Guid clientId)
        {
            try 
            {
                // The client id is written into the caller's own request object, so the caller
                // sees it changed after this call.
                updateRequest.ClientId = clientId;
                UpdateManifest updateManifest;
                string xmlResult = this.updateServiceProxy.CheckForUpdate(updateRequest);
                
                // An empty string from the service means no update and is returned as null without
                // any validation or network checks.
                if (xmlResult.Length == 0)
                {
                    updateManifest = null;
                }
                else
                {                    
                    updateManifest = this.ValidateManifest(xmlResult);                    
                }
                
                return updateManifest;
            }
            catch (WebException webException)
            {
                // Only these three exception types are wrapped in VersionManagerException; any
                // other exception reaches the caller unchanged.
                throw new VersionManagerException("Could not resolve update server DNS", webException);
            }
            catch (XmlSchemaValidationException schemaException)
            {
                throw new VersionManagerException("UpdateManifest validation error", schemaException);
            }
            catch (ConfigurationException ex)
            {                
                throw new VersionManagerException("This is most likely because the user is logged in as the built-in Guest-account", ex);
            }
        }        
        
        /// <summary>
        /// Validates an Update Manifest
        /// - Validate the XML syntax against the schema
        /// </summary>
        /// <param name="rawXml">The raw xml to be validated</param>
        /// <returns>An updatemanifest</returns>
        private UpdateManifest ValidateManifest(string rawXml)
        {                                    
            // The schema check runs before deserialization, so DeserializeManifest only sees xml
            // that has passed it.
            UpdateManifest.ValidateXmlAgainstSchema(rawXml);
            UpdateManifest manifest = DeserializeManifest(rawXml);                          
            
            // A manifest without files is treated like no update: null is returned and no server
            // is contacted.
            if (manifest.DownloadJob.Files.Count < 1)
            {
                return null;
            }

            return this.ValidateFileServerConnection(manifest);
        }

        /// <summary>
        /// Validates connection to file server by making sure we can reach all the URIs providen in the DownloadJob
        /// </summary>
        /// <param name="manifest">Manifest to work with</param>
        /// <returns>null if the fileservers couldn't be validated, else the provided manifest</returns>
        private UpdateManifest ValidateFileServerConnection(UpdateManifest manifest)
        {            
            // The DNS result does not stop the file checks below; both must succeed for the
            // manifest to be returned.
            bool dnsResolved = ValidateServer(manifest.DownloadJob.ServerUri);            
             
            bool foldersExist = true;
            foreach (DownloadJobFile downloadJobFile in manifest.DownloadJob.Files)
            {
                if (!ValidateServerFolder(manifest.DownloadJob.ServerUri + downloadJobFile.FileName))
                {
                    // Stop processing as the download job is not possible
                    foldersExist = false;
                    // Files after the first unreachable one are not probed, so only that one is
                    // logged.
                    break;
                }
            }

            if (!dnsResolved || !foldersExist)
            {
                manifest = null;
            }

            return manifest;
        }

        /// <summary>
        /// Asserts whether we are able to resolve the provided uri
        /// </summary>
        /// <param name="uri">The uri to validate</param>
        /// <returns>true if the uri can be resolved</returns>
        private static bool ValidateServer(string uri)
        {
            bool isValid = false;
            uri = uri.ToLower(CultureInfo.CurrentCulture);
            uri = uri.Replace("https://", string.Empty);
            uri = uri.Replace("http://", string.Empty);

            uri = Trim(uri, "/");
            uri = Trim(uri, ":");

            try
            {
                if (Dns.GetHostEntry(uri) != null)
                {
                    isValid = true;
                }
                else
                {
                    LogHandler.Instance.AddError(LogLevel.Normal, "Could not resolve DNS: " + uri);
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged, but only ArgumentException, WebException and
                // SocketException become false; anything else is rethrown to the caller.
                LogHandler.Instance.AddError(LogLevel.Normal, "Could not resolve DNS: " + uri, ex);
                if (ex is ArgumentException || ex is WebException || ex is SocketException)
                {
                    isValid = false;
                }
                else
                {
                    throw;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Checks if we can reach the provided uri
        /// </summary>
        /// <param name="uri">The uri to check if a folder exists for</param>
        /// <returns>true if the folder could be reached</returns>
        private static bool ValidateServerFolder(string uri)
        {
            bool isValid = false;

            try
            {
                // A malformed joined string makes new Uri throw UriFormatException, which the
                // catch below turns into false.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(uri));
                request.Credentials = CredentialCache.DefaultCredentials;
                // An empty WebProxy has no address, so the request goes direct instead of through
                // the system proxy.
                request.Proxy = new WebProxy();
                // HEAD asks only for headers, so reachability is checked without downloading the
                // file.
                request.Method = "Head";

                // GetResponse throws WebException for error statuses; the check below also rejects
                // other non-200 codes such as 204. Disposing releases the connection.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    isValid = response.StatusCode == HttpStatusCode.OK;
                    if (!isValid)
                    {
                        LogHandler.Instance.AddError(LogLevel.Normal, "File could not be reached: " + uri);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHandler.Instance.AddError(LogLevel.Normal, "File could not be reached: " + uri, ex);
                if (ex is ArgumentException || ex is WebException || ex is UriFormatException)
                {
                    isValid = false;
                }
                else
                {
                    throw;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Trim the provided subString from the provided source
        /// </summary>
        /// <param name="source">Source where the substring should be removed</param>
        /// <param name="subString">The substring</param>
        /// <returns>source without subString</returns>
        private static string Trim(string source, string subString)
        {            
            // Removes everything from the first match to the end, not just the match; a source
            // without the match comes back unchanged.
            int charIndex = source.IndexOf(subString, StringComparison.CurrentCulture);
            if (charIndex != -1)
            {
                source = source.Remove(charIndex);
            }

            return source;
        }

        /// <summary>
        /// Deserializes a manifest from raw xml
        /// </summary>
        /// <param name="rawXml">raw xml to be deserialized</param>
        /// <returns>Updatemanifest</returns>        
        private static UpdateManifest DeserializeManifest(string rawXml)
        {            
            // DTDs are skipped and no external resources are resolved while the service's reply is
            // parsed.
            using (StringReader stringReader = new StringReader(rawXml))
            using (XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                return UpdateManifest.XmlToUpdateManifest(new XPathDocument(xmlReader));
            }
        }
    }    
}
