/*
 * Upgrades stored preferences from 6.0 to 7.0 by overwriting chosen pediatric values in the user's
 * data with factory values. Each default age group picks a table row by AgeGroupIndex. The table
 * depends on whether that default group has any DnnPreferences. In a row, each key is an element
 * name. A null value overwrites that element unconditionally, and a non-null value overwrites it
 * only when the user still holds exactly that text. After the loop, three top-level flags go to
 * HcpPreferenceHelper.ForceReplaceValue, but only when the last default group processed had no DNN
 * preferences.
 */
using Galmeria.Phoenix.Composition;
using System.Xml.Linq;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// RHFRD-15560
    /// In 202 we overwrite pediatric properties in the users preferences with the values in the factory preferences,
    /// except the pediatric DNN-specific properties.
    /// </summary>
    [Export(typeof(IHcpPreferenceSingleVersionResolver), IsSingleton = true)]
    internal class ResolveOverwriteProperties202 : IHcpPreferenceSingleVersionResolver
    {
        public Version PreviousVersion { get; } = new Version(6, 0);
        public Version NewVersion { get; } = new Version(7, 0);

        /// <inheritdoc/>
        public XDocument Resolve(string defaultHcpPreferences, XDocument originalUserData)
        {
            var nonPediatricDefaultPediatricAgeGroups = XDocument.Parse(defaultHcpPreferences).Descendants(nameof(HcpPreferenceData)).Elements()
                .Elements(nameof(HcpPreferenceData.PediatricAgeGroup));

            
            // Used when a default group has no DNN preferences. For example, the child's
            // NoiseReductionAtHighExternalSoundLevel is replaced only if the user still has "-7".
            var defaultDictionaries = // infant, toddler, child
            new Dictionary<string, string>[]
            {
                new Dictionary<string, string?> {  { "NoiseReduction", null } },
                new Dictionary<string, string?> { { "NoiseReduction", null }, {"DirectionalityOpenSoundNavigator", "OpenAutomatic" } },
                new Dictionary<string, string?> { { "NoiseReductionAtHighExternalSoundLevel", "-7" }, {"VolumeControl", null } }
            };

            // Used when DNN preferences exist. Only the infant row has entries, so the toddler and
            // child groups are left unchanged.
            var defaultDictionaries2 = // infant, toddler, child
               new Dictionary<string, string>[]
               {
                    // for infant
                new Dictionary<string, string?> { { "NoiseReduction", null }, {"DirectionalityOpenSoundNavigator", "OpenAutomatic" } },
                 //toddler
                new Dictionary<string, string>() ,
                 // child
                new Dictionary<string, string>()
               };

            // Declared outside the loop, so after the loop it holds the result for the last group
            // only, and that result decides the flag updates.
            bool pediatricDnnPreferencesExist = false;
            foreach (
                var newPediatricGroup in nonPediatricDefaultPediatricAgeGroups)
            {
                // A missing or empty DnnPreferences element yields false.
                pediatricDnnPreferencesExist = newPediatricGroup.Element($"{nameof(PediatricAgeGroup.DnnPreferences)}")?.Elements().Any() ?? false;
                var defaults = pediatricDnnPreferencesExist ? defaultDictionaries2 : defaultDictionaries;
                
                string ageGroupIndex = newPediatricGroup?.Element("AgeGroupIndex")?.Value;
                // The index must lie in 0 to 2 to select a row from either table.
                var ageGroupIndexInt = int.Parse(ageGroupIndex, System.Globalization.CultureInfo.InvariantCulture);    
                List<KeyValuePair<string,string>> propertiesToOverwrite = defaults[ageGroupIndexInt].ToList();

                // All children are gathered without filtering, and each key is looked up later.
                // Every key in the chosen row must appear exactly once here and in the user's
                // elements, or Single throws.
                var newPropertiesToOverwrite = newPediatricGroup.Elements()
                                .Concat(newPediatricGroup.Element("OsnPreferences").Elements())
                                .ToArray();

                if (!newPropertiesToOverwrite.Any())
                {
                    continue;
                }

                var oldPediatricGroup =
                    originalUserData.Descendants(nameof(HcpPreferenceData)).Elements().Elements(nameof(HcpPreferenceData.PediatricAgeGroup))
                        .Single(g => g.Element("AgeGroupIndex").Value == ageGroupIndex);
                
                var oldPropertiesToAddTo =oldPediatricGroup.Elements().Where(e => !e.HasElements)
                    .Concat(oldPediatricGroup.Element("OsnPreferences")?.Elements() ?? [])
                    .ToArray();

                foreach (var property in propertiesToOverwrite)
                {
                    // For example, a user value of "OpenAutomatic" equals the expected value and
                    // is replaced with the default, while any other user value is kept.
                    if (property.Value == null || property.Value == oldPropertiesToAddTo.Single(x => x.Name == property.Key).Value)
                    {
                        oldPropertiesToAddTo.Single(x => x.Name == property.Key).Value = // corresponding element in the user prefs 
                            newPropertiesToOverwrite.Single(x => x.Name == property.Key).Value; // new value, taken from the default prefs
                    }
                }
            }

            if(!pediatricDnnPreferencesExist)
            {
                 HcpPreferenceHelper.ForceReplaceValue(originalUserData, nameof(HcpPreferenceData.IsPediatricFittingModeAllowed), "false", "true");
                 HcpPreferenceHelper.ForceReplaceValue(originalUserData, nameof(HcpPreferenceData.ShowPediatricPanelAtLeastOnce), "false", "true");
                 HcpPreferenceHelper.ForceReplaceValue(originalUserData, nameof(HcpPreferenceData.ShowClassicFeedbackLimits), "true", "false");
            }

            return originalUserData;
        }
    }
}
