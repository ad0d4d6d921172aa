namespace Galmeria.Phoenix.CommonUI.Preferences
{
	using System;
	using System.Linq;
	using System.Xml.Linq;
	using Galmeria.Phoenix.Composition;

	/// <summary>
	/// This is a temporary solution for removing an invalid data saved in xml file.
	/// Possibly the situation of the data being in an inconsistent state is temporary only.
	/// </summary>
	[Export(typeof(ILocalPreferenceCleaner), IsSingleton = true)]
	public class CommunicationMediumPreferenceCleaner : ILocalPreferenceCleaner
	{
		/// <summary>
		/// Removes entries for obsolete communication mediums from the preferences XML. On a parse
		/// error it returns the input unchanged.
		/// </summary>
		public string CleanPreferencesXmlContent(string xmlContent)
		{
			try
			{
				var selectedMediumPreferenceFullPath =
					new PreferencePath
					{
						Category = "CommunicationMedium",
						Element = "SelectedMedium"
					}.FullPath;

				string[] obsoleteMediums =
					[
						"BluetoothLowEnergyDongle",
						"NoahLink"
					];

				var xDocument = XDocument.Parse(xmlContent);

				// Remove all entries for deprecated modes being destroyed
				xDocument.Descendants("CommunicationMediumData").Where(element => obsoleteMediums.Contains(element.Attribute("Medium")?.Value)).Remove();

				// Remove SelectedMedium entry if deprecated mode is still selected.
				var root = xDocument.Root;

				if (root == null)
				{
					// Invalid xml content
					return xDocument.ToString();
				}

				// Also drops the saved SelectedMedium preference when it still points to an
				// obsolete medium, so it falls back to its default.
				root.Elements("item")
					.Where(e => e.Element("key")?.Element("string")?.Value == selectedMediumPreferenceFullPath &&
								obsoleteMediums.Contains(e.Element("value")?.Element("anyType")?.Attribute("Medium")?.Value)).Remove();

				return xDocument.ToString();
			}
			catch (Exception)
			{
				// Not a complete invalid xml still
				return xmlContent;
			}
		}
	}
}
