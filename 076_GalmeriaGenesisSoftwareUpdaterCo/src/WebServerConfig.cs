/*
 * Loads webserverconfig.xml, which holds a server URL and a signature over it, and returns the URL
 * only when the signature verifies. A missing file, or a file lacking either value, yields an
 * empty config whose WebServerUrl is null. Read errors and failed verification throw
 * PreferencesException.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Galmeria.Genesis.SoftwareUpdater.Common.SignVerification;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	[XmlRoot("WebServerConfig")]
	public class WebserverConfig
	{
		public string WebServerUrl { get; set; }
		public byte[] Sign { get; set; }

		public static WebserverConfig FromFile(string fileName)
		{
			if (!File.Exists(fileName))
				return new WebserverConfig();

			WebserverConfig webserverConfig = null;

			try
			{
				using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					var preferencesSerializer = new XmlSerializer(typeof(WebserverConfig));
					webserverConfig = (WebserverConfig) preferencesSerializer.Deserialize(fileStream);
				}
			}
			catch (Exception e)
			{
				// Any open or parse error becomes PreferencesException.
				// Config.GetWebserverUrlFromFile catches it and falls back to the brand table.
				throw new PreferencesException("Failed to load webserverconfig from file", e);
			}
			// Verify that url haven't been tampered with
			if (webserverConfig is
				{WebServerUrl: not null, Sign: not null})
			{
				// The signature covers the URL's UTF-8 bytes and is checked with SHA512 through
				// SignVerifier.
				var byteArray = Encoding.UTF8.GetBytes(webserverConfig.WebServerUrl);

				if (!SignVerifier.Instance.VerifyDataSignature(byteArray,
                        webserverConfig.Sign,
                        "SHA512"))
					throw new PreferencesException("Url signature verification failed");
				
				return webserverConfig;
            }
			// If no values are in the config file, return default. 
			return  new WebserverConfig();
		}
	}
}
