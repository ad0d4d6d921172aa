using Galmeria.Phoenix.Composition;
using System.Xml.Linq;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// RHFRD-4889
    /// No previous preferences serialized. Copy default one and replace any null values.
    /// </summary>
    [Export(typeof(IHcpPreferenceSingleVersionResolver), IsSingleton = true)]
    public class ResolveMissingAttributesAndNullValues : IHcpPreferenceSingleVersionResolver
    {
        /// <summary>
        /// Migrates from version 0.0 to 1.0; it is the first step of the chain, for data saved with
        /// no version.
        /// </summary>
        public Version PreviousVersion { get; } = new Version(0, 0);
        public Version NewVersion { get; } = new Version(1, 0);

        /// <inheritdoc/>
        public XDocument Resolve(string defaultHcpPreferences, XDocument originalUserData)
        {
            // The code for the function "DtoToCsvHcpPreferencesDataMapper.HcpPreferenceDataToArray"
            // is copied and adapted into this function.

            // The original code of HcpAppPreferencesMapper.Resolve(),
            // "MapDtoToDomain()" is called immediately afterwards,
            // so its code path is ignored.

            // Collect all the non-empty elements of persisted preferences.
            IEnumerable<XName> nonEmptyPersistedPreferences = originalUserData
                .Descendants(nameof(HcpPreferenceData))
                .Elements()
                .Where(e => !string.IsNullOrEmpty(e.Value))
                .Select(e => e.Name);

            // The original code of HcpPreferenceData.Parse() is copied and adapted here.
            var factoryDoc = XDocument.Parse(defaultHcpPreferences);
            // Only the direct children of HcpPreferenceData count as preferences; nested groups
            // are one element each.
            var allDefaultPreferences = factoryDoc.Descendants(nameof(HcpPreferenceData)).Elements().ToList();
            var allDefaultPreferenceNames = allDefaultPreferences.Select(e => e.Name);

            // Every factory default must carry a value, or a null could be copied into the user
            // data.
            XElement[] propertyValueIsEmpty = allDefaultPreferences.Where(x => string.IsNullOrEmpty(x.Value)).ToArray();

            if (propertyValueIsEmpty.Any())
            {
                string propertyNames = string.Join(",\n ", propertyValueIsEmpty.Select(x => x.Name));
                // The message lists each empty property on its own line, for example "[A,\n B]"
                // for two properties.
                throw new InvalidOperationException(
                    FormattableString.Invariant($"Cannot merge {typeof(HcpPreferenceData)} with noah preferences, because {propertyValueIsEmpty.Length} properties have no value:\n[{propertyNames}]")
                );
            }

            // Names that are missing or empty in the user data. A name present with a value is
            // never touched.
            var addedPropertyNames = allDefaultPreferenceNames.Except(nonEmptyPersistedPreferences);

            // The properties added recently.
            IEnumerable<XElement> extraDefaultElements = addedPropertyNames.Select(p => factoryDoc.Descendants(nameof(HcpPreferenceData)).Single().Element(p));

            // The properties that were already present in the UserData.xml.
            var existingNoahDocElements = addedPropertyNames
                .Select(p => new
                {
                    name = p,
                    noahElement = originalUserData.Descendants(nameof(HcpPreferenceData)).SingleOrDefault()?.Element(p)
                })
                .Where(a => a.noahElement != null)
                .Select(a => a.noahElement!)
                .ToArray();

            // The new elements are only added under
            // HcpPreferenceDataWithVersion/HcpPreferenceData. Without that root, the user data is
            // returned unchanged.
            var element = originalUserData.Element($"{nameof(HcpPreferenceDataWithVersion)}")?.Element(nameof(HcpPreferenceData));
            if (element is not null)
            {
                AddNewElements(extraDefaultElements, existingNoahDocElements, element);
            }

            return originalUserData;
        }

        private static void AddNewElements(IEnumerable<XElement> extraDefaultElements, XElement[] existingNoahDocElements, XElement element)
        {
            foreach (var defaultElement in extraDefaultElements)
            {
                // A user element that exists but is empty has its value overwritten in place, so
                // it is not duplicated.
                XElement? tempElement = existingNoahDocElements.FirstOrDefault(p => p.Name.Equals(defaultElement.Name));
                
                if (tempElement != null)
                {
                    tempElement.ReplaceNodes(defaultElement.Nodes());
                }
                else
                {
                    // Adding an element that already has a parent copies it, so the factory
                    // document is left unchanged.
                    element.Add(defaultElement);
                }
            }
        }
    }
}
