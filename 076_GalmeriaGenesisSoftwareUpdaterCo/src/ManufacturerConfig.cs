/*
 * Reads single values from ManufacturerInfo.xml by element name, and each property falls back to a
 * default when the file or element is missing. The file is loaded once in the constructor. If the
 * file does not exist, document stays null and every lookup returns null.
 */
#region

using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

#endregion

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	public class ManufacturerConfig
	{
		private readonly XDocument document;

		public ManufacturerConfig(string fileName)
		{
			if (File.Exists(fileName))
			{
				document = XDocument.Load(fileName);
			}
		}

		public string GetValue(string elementName)
		{
			// Matches elements at any depth. SingleOrDefault throws InvalidOperationException if
			// the name occurs more than once.
			return document?.Descendants(elementName).SingleOrDefault()?.Value;
		}

		public string InstalledDefaultLanguage => GetValue("SelectedLanguage") ?? string.Empty;

		public string InstalledMarket =>
			GetValue("MarketName") ?? RegionInfo.CurrentRegion.TwoLetterISORegionName;

		public string InstalledBrand => GetValue("Brand") ?? string.Empty;

		/// <summary>
		/// The fallback reads Config.CompanyName, which goes through Config.ManufacturerConfig
		/// rather than this instance.
		/// </summary>
		public string InstalledCustomer => GetValue("Customer") ?? Config.CompanyName;

		public string MediaType => GetValue("MediaType") ?? string.Empty;
	}
}
