/*
 * Upgrades stored preferences from 5.0 to 6.0 by restructuring each user pediatric age group after
 * the factory defaults. For each default group, the user group with the same AgeGroupIndex is
 * found, or an exception is thrown. Every OSN item named in the defaults is moved into a new
 * OsnPreferences child. The user's own element is kept where it exists, and the default element is
 * used otherwise. If the default group has DNN preferences, copies of them are appended as a new
 * DnnPreferences child. The user document is changed in place and returned.
 */
using Galmeria.Phoenix.Composition;
using System.Xml.Linq;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// RHFRD-15560
    /// In 6.0 we found that all the pediatric DNN properties changed, so we would prefer to introduce new pediatric dnn properties
    /// </summary>
    [Export(typeof(IHcpPreferenceSingleVersionResolver), IsSingleton = true)]
    public class ResolvePediatricDnnPreferences : IHcpPreferenceSingleVersionResolver
    {
        public Version PreviousVersion { get; } = new Version(5, 0);
        public Version NewVersion { get; } = new Version(6, 0);

        /// <inheritdoc/>
        public XDocument Resolve(string defaultHcpPreferences, XDocument originalUserData)
        {
            var nonPediatricDefaultPediatricAgeGroups = XDocument.Parse(defaultHcpPreferences).Descendants(nameof(HcpPreferenceData)).Elements()
                .Elements(nameof(HcpPreferenceData.PediatricAgeGroup));

            foreach (var nonPediatricDefaultPediatricAgeGroup in
                     nonPediatricDefaultPediatricAgeGroups)
            {
                // If the default group lacks AgeGroupIndex, this is null and only matches user
                // groups that also lack one.
                string? ageGroupIndex = nonPediatricDefaultPediatricAgeGroup.Element(nameof(PediatricAgeGroup.AgeGroupIndex))?.Value;

                // More than one match makes SingleOrDefault throw, and no match throws the
                // explicit exception.
                XElement storedUserPreferencePediatricAgeGroup =
                    originalUserData.Descendants(nameof(HcpPreferenceData))
                                    .Elements().Elements(nameof(HcpPreferenceData.PediatricAgeGroup))
                                    .SingleOrDefault(g => g.Element(nameof(PediatricAgeGroup.AgeGroupIndex))?.Value == ageGroupIndex) ??
                    throw new InvalidOperationException($"No pediatric group found with index {ageGroupIndex}");

                var nonPediatricDefaultPediatricAgeGroupDnnPreferencesHeaderElements =
                    nonPediatricDefaultPediatricAgeGroup.Element(nameof(PediatricAgeGroup.DnnPreferences))?.Elements() ?? [];
                // A missing DnnPreferences element counts as empty, so no DNN container is added.
                var pediatricDnnPreferencesExist = nonPediatricDefaultPediatricAgeGroupDnnPreferencesHeaderElements.Any();

                var nonPediatricDefaultPediatricAgeGroupOsnPreferencesHeaderElements =
                    nonPediatricDefaultPediatricAgeGroup.Element(nameof(PediatricAgeGroup.OsnPreferences))?.Elements() ?? [];
                // Items are added in the order the defaults list them, so the new container
                // follows the factory layout.
                var storedUserPreferencePediatricAgeGroupOsnPreferencesHeaderElement = new XElement(nameof(PediatricAgeGroup.OsnPreferences));
                foreach (
                    XElement oldOsnPreferenceItem in                                                               
                    nonPediatricDefaultPediatricAgeGroupOsnPreferencesHeaderElements)
                {
                    // using the element from the stored user osn prefs if it exists:
                    XElement pediatricOsnPreferenceItem = storedUserPreferencePediatricAgeGroup.Element(oldOsnPreferenceItem.Name) ?? oldOsnPreferenceItem;
                    // A deep copy is added, so the container does not depend on the node removed
                    // next.
                    storedUserPreferencePediatricAgeGroupOsnPreferencesHeaderElement.Add(new XElement(pediatricOsnPreferenceItem));
  
                    // Only direct children of the user group are searched and removed, so each
                    // moved item appears once, inside the new container.
                    storedUserPreferencePediatricAgeGroup.Element(oldOsnPreferenceItem.Name)?.Remove();  // deleting old item from the stored prefs
                }
                // The rebuilt container is appended as the last child of the user group.
                storedUserPreferencePediatricAgeGroup.Add(storedUserPreferencePediatricAgeGroupOsnPreferencesHeaderElement);


                // DNN items are copied from the defaults as they are, and stored user values are
                // not consulted.
                if (pediatricDnnPreferencesExist)
                {
                    var storedUserPreferencePediatricAgeGroupDnnPreferencesHeaderElement = new XElement(nameof(PediatricAgeGroup.DnnPreferences));
                    foreach
                        (XElement dnnPrefProperty in
                         nonPediatricDefaultPediatricAgeGroupDnnPreferencesHeaderElements)
                    {
                          storedUserPreferencePediatricAgeGroupDnnPreferencesHeaderElement.Add(new XElement(dnnPrefProperty));
                    }
                    
                    storedUserPreferencePediatricAgeGroup.Add(storedUserPreferencePediatricAgeGroupDnnPreferencesHeaderElement);
                }
            }

            return originalUserData;
        }
    }

    
}
