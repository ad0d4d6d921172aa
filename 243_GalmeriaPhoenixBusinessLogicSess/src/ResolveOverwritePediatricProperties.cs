/*
 * Upgrades stored preferences from 4.0 to 5.0 by copying a fixed set of pediatric property values
 * from the factory defaults into the user's data. Each default pediatric age group is matched to
 * the user's group with the same AgeGroupIndex. The names to copy come from the row of the matrix
 * at that index, and they are looked up among each group's leaf children and its OsnPreferences
 * children. The user document is changed in place and returned.
 */
using Galmeria.Phoenix.Composition;
using System.Xml.Linq;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// RHFRD-14625
    /// Overwrite the pediatric properties in the users preferences with the values in the factory preferences.
    /// </summary>
    [Export(typeof(IHcpPreferenceSingleVersionResolver), IsSingleton = true)]
    internal class ResolveOverwritePediatricProperties : IHcpPreferenceSingleVersionResolver
    {
        public Version PreviousVersion { get; } = new Version(4, 0);
        public Version NewVersion { get; } = new Version(5, 0);

        /// <inheritdoc/>
        public XDocument Resolve(string defaultHcpPreferences, XDocument originalUserData)
        {
            // The row is chosen by AgeGroupIndex: index 2 copies VolumeControl and both age
            // boundaries. An index outside 0 to 2 throws.
            var ageGroupPropertyMatrix = new[]
            {
                new[] { "DirectionalityLevel" },
                new[] { "NoiseReductionAtHighExternalSoundLevel", "UpperAgeBoundaryInMonths" },
                new[] { "VolumeControl", "LowerAgeBoundaryInMonths", "UpperAgeBoundaryInMonths" },
            };

  
            foreach (var newPediatricGroup in
                XDocument.Parse(defaultHcpPreferences).Descendants(nameof(HcpPreferenceData)).Elements()
                    .Elements(nameof(HcpPreferenceData.PediatricAgeGroup)))
            {
                string ageGroupIndex = newPediatricGroup.Element("AgeGroupIndex").Value;
                var ageGroupIndexInt = int.Parse(ageGroupIndex, System.Globalization.CultureInfo.InvariantCulture);    
                List<string> propertiesToOverwrite = ageGroupPropertyMatrix[ageGroupIndexInt].ToList();

                // Each default group needs an OsnPreferences element, because its children are
                // searched together with the group's direct children.
                var newPropertiesToOverwrite = newPediatricGroup.Elements()
                    .Concat(newPediatricGroup.Element("OsnPreferences").Elements())
                    .Where(p => propertiesToOverwrite.Contains(p.Name.ToString()))
                    .ToArray();

                // A default group that holds none of the listed names is skipped without looking
                // up the user's group.
                if (!newPropertiesToOverwrite.Any())
                {
                    continue;
                }

                // The user data must contain exactly one group with the same index, or Single
                // throws.
                var oldPediatricGroup =
                    originalUserData.Descendants(nameof(HcpPreferenceData)).Elements().Elements(nameof(HcpPreferenceData.PediatricAgeGroup))
                        .Single(g => g.Element("AgeGroupIndex").Value == ageGroupIndex);
                
                // Missing OsnPreferences in the user group counts as empty rather than failing.
                var oldPropertiesToAddTo =oldPediatricGroup.Elements().Where(e => !e.HasElements)
                    .Concat(oldPediatricGroup.Element("OsnPreferences")?.Elements() ?? [])
                    .ToArray();
    

                // Each listed name must appear exactly once on both sides. Only the text value is
                // copied, so the element itself stays in place.
                foreach (var property in propertiesToOverwrite)
                {
                    oldPropertiesToAddTo.Single(x => x.Name == property).Value =
                        newPropertiesToOverwrite.Single(x => x.Name == property).Value;
                }
            }

            return originalUserData;
        }
    }
}
