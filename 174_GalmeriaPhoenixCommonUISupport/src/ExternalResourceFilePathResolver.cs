/*
 * Turns a logical resource id, a culture and an optional family into a full file path using the
 * external resource map. The map file is deserialized lazily on first use, and its family map is
 * flattened lazily into a family-to-group dictionary; both are cached for the resolver's lifetime.
 * Resolution picks a family group and may narrow its language versions by style and fitting level.
 * The group then applies its culture fallbacks, and the result is joined to the application base
 * directory and the map's folder. GetFileNameOrDefault adds a final fallback to the DEFAULT entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof (IExternalResourceFilePathResolver), IsSingleton = false)]
    public class ExternalResourceFilePathResolver : IExternalResourceFilePathResolver, ILoggable
    {
        private readonly Lazy<ILogging<ExternalResourceFilePathResolver>> logging;
        /// <summary>
        /// Directory part of the map file name; resolved file names are taken relative to it.
        /// </summary>
        private readonly string resourceRootFolder;
        private readonly Lazy<ExternalResourceFileMap> externalResourceFileMap;
        private readonly Lazy<Dictionary<string, string>> familyMapping;

        public ILogging Logging => this.logging?.Value;

        [ImportingConstructor]
        public ExternalResourceFilePathResolver(string resourceMapFileName, [Instance(IsOptional = true)] Lazy<ILogging<ExternalResourceFilePathResolver>> logging = null)
        {
            this.logging = logging;
            this.resourceRootFolder = Path.GetDirectoryName(resourceMapFileName);
            // A null name or a missing map file yields an empty map, so later lookups log and
            // return null rather than throw.
            this.externalResourceFileMap = new Lazy<ExternalResourceFileMap>(() => this.LoadExternalResourceFileMap<ExternalResourceFileMap>(resourceMapFileName) ?? new ExternalResourceFileMap());
            this.familyMapping = new Lazy<Dictionary<string, string>>(this.CreateFamilyMapping);
        }

        public string GetFileName(string logicalFileId, CultureInfo cultureInfo = null, string family = null)
        {
            return this.ResolveFileName(logicalFileId, cultureInfo, family);
        }

        public string GetFileNameOrDefault(string logicalFileId, CultureInfo cultureInfo = null, string family = null)
        {
            string resolvedFile = this.GetFileName(logicalFileId, cultureInfo, family);
            // The default path returned by this fallback is not checked on disk, so it may name a
            // missing file or be null.
            if (resolvedFile == null || !File.Exists(resolvedFile))
            {
                this.Log().Debug(resolvedFile == null
                                 ? "Could not find a file for given culture. Fallback to default file."
                                 : $"File {resolvedFile} does not exist on disk. Fallback to default file.");
                resolvedFile = this.GetDefaultFile(logicalFileId, family);
            }

            return resolvedFile;
        }

        public string GetFileName(string logicalFileId, CultureInfo cultureInfo, string style, string fittingLevel, string family)
        {
            // Keeps only language versions whose style and fitting level equal the arguments
            // exactly, with null matching only null. Culture fallback then runs over that subset,
            // so a DEFAULT entry with other values is not used.
            return this.ResolveFileName(logicalFileId, cultureInfo, family, lv => lv.HIStyle == style && lv.HIFittingLevel == fittingLevel);
        }

        public IList<ExternalResourceLogicalFile> Files => this.externalResourceFileMap.Value.Files;

        private T LoadExternalResourceFileMap<T>(string mapFileName) where T : class
        {
            if (mapFileName == null) return default (T);
            // A relative map name is resolved against the application base directory; Path.Combine
            // returns the second part unchanged when it is rooted.
            string filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mapFileName);

            if (!File.Exists(filename))
            {
                this.Log().Error("Unable to load the external resource mapping file '{0}'", mapFileName);
                return default (T);
            }

            // Open the XML file containing the data and deserialize the data
            XmlSerializer deserializer = new XmlSerializer(typeof (ExternalResourceFileMap));
            using (TextReader textReader = new StreamReader(filename))
            {
                T fileMap = (T) deserializer.Deserialize(textReader);
                return fileMap;
            }
        }

        private string GetFullPath(string filename)
        {
            // Example: a map at Resources/map.xml and the file de.xml give
            // BaseDirectory/Resources/de.xml. A null or empty name yields null, so a failed lookup
            // passes straight through.
            if (!String.IsNullOrEmpty(filename))
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this.resourceRootFolder, filename);
            else
                return null;
        }

        private Dictionary<string, string> CreateFamilyMapping()
        {
            var familyNameToGroupNameMapping = new Dictionary<string, string>();

            var familyMap = this.externalResourceFileMap.Value.FamilyMap;
            if (familyMap != null)
            {
                foreach (var familyGroup in familyMap.FamilyGroups)
                {
                    foreach (var family in familyGroup.Families)
                    {
                        // Indexer assignment means a family listed in several groups maps to the
                        // last group read, and the duplicate does not throw.
                        familyNameToGroupNameMapping[family.Name] = familyGroup.Name;
                    }
                }
            }

            return familyNameToGroupNameMapping;
        }

        private string ResolveFileName(string logicalFileId, CultureInfo cultureInfo, string family, Func<ExternalResourceLanguageVersion, bool> filter = null)
        {
            // A null culture falls back to the current UI culture.
            cultureInfo = cultureInfo ?? CultureInfo.CurrentUICulture;
            var logicalFile = this.externalResourceFileMap.Value[logicalFileId];
            if (logicalFile == null || !logicalFile.FamilyGroups.Any())
            {
                return null;
            }

            string familyGroupName;
            // A null family, or one absent from the family map, selects the DEFAULT group.
            if (family == null || !this.familyMapping.Value.TryGetValue(family, out familyGroupName))
            {
                familyGroupName = "DEFAULT";
            }

            // If no group has the chosen name, the first group is used; the Any check above keeps
            // First from throwing.
            var familyGroup = logicalFile.FamilyGroups.FirstOrDefault(group => group.Name == familyGroupName) ?? logicalFile.FamilyGroups.First();

            if (filter != null)
            {
                // Filtered entries are copied into a throwaway group, so the cached map is left
                // unchanged.
                var filteredLanguageVersions = new ExternalResourceFamilyGroup();
                filteredLanguageVersions.LanguageVersions.AddRange(familyGroup.LanguageVersions.Where(filter));
                familyGroup = filteredLanguageVersions;
            }

            string resolvedFile = familyGroup.GetFileName(cultureInfo);
            // A null result is only logged here; GetFullPath then turns it into a null return.
            if (resolvedFile == null)
            {
                this.Log()
                    .Error(
                        "Requested a resource file of type {0} for the language '{1}'. No file for that language exists, and there is no default file.",
                        logicalFile.Id,
                        cultureInfo.TwoLetterISOLanguageName);
            }

            return this.GetFullPath(resolvedFile);
        }

        private string GetDefaultFile(string logicalFileId, string family = null)
        {
            var logicalFile = this.externalResourceFileMap.Value[logicalFileId];
            if (logicalFile == null || !logicalFile.FamilyGroups.Any())
            {
                return null;
            }

            string familyGroupName;
            if (family == null || !this.familyMapping.Value.TryGetValue(family, out familyGroupName))
            {
                familyGroupName = "DEFAULT";
            }

            var familyGroup = logicalFile.FamilyGroups.FirstOrDefault(group => group.Name == familyGroupName) ?? logicalFile.FamilyGroups.First();

            // Uses only the DEFAULT language entry of the chosen group, after the same family
            // selection as ResolveFileName.
            string resolvedFile = familyGroup.GetDefaultFile();
            if (resolvedFile == null)
            {
                this.Log().Error("No default file found");
            }

            return this.GetFullPath(resolvedFile);
        }

        /// <summary>
        /// Lets callers obtain a resolver for a given map file name; the export on this class is
        /// not a singleton.
        /// </summary>
        [ImportingFactory]
        public delegate IExternalResourceFilePathResolver Factory(string resourceMapFileName);
    }
}
