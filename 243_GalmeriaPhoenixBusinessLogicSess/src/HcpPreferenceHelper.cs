/*
 * XML helpers used by the version resolvers: one stamps a preferences document with a new version,
 * and the other overwrites a single preference only when it still holds an expected old value.
 */
using System.Linq;
using System.Xml.Linq;
using HcpPreferenceData = Galmeria.Phoenix.BusinessLogic.HcpPreferenceData;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    public static class HcpPreferenceHelper
    {
        internal static string SerializeNoahDocWithVersion(XDocument noahDoc, int newMajorVersion, int newMinorVersion = 0)
        {
            // The preference data is carried over from the parsed document and paired with the
            // given version; a minor version that is not given becomes 0.
            var hcpPreferencesDataWithVersion = Utils.DeserializeFromXmlString<HcpPreferenceDataWithVersion>(noahDoc.ToString());
            return Utils.SerializeToXmlString(new HcpPreferenceDataWithVersion
            {
                HcpPreferenceData = hcpPreferencesDataWithVersion.HcpPreferenceData,
                MajorVersion = newMajorVersion,
                MinorVersion = newMinorVersion
            });
        }

        internal static XDocument ForceReplaceValue(XDocument document, string property, string oldValue, string newValue)
        {
            var element = document.Element("HcpPreferenceDataWithVersion")
                ?.Element("HcpPreferenceData")
                ?.Elements()
                .SingleOrDefault(x => x.Name == property);
            // The value changes only on an exact match, so "eHL" becomes "DBHL" while any other
            // value is left alone. The same document is returned, and SingleOrDefault throws if
            // the property appears twice.
            if (element != null && element.Value == oldValue)
            {
                element.Value = newValue;
            }
            return document;
        }
    }
}
