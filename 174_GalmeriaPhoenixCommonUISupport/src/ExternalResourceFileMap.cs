/*
 * XML-serializable model of an external resource map. A FileMap root holds logical File entries.
 * Each File has FamilyGroup entries listing LanguageVersion entries that name a file. An optional
 * FamilyMap groups family names under group names. The path resolver deserializes this model,
 * looks up a logical file by Id, picks a family group and asks it for a file name by culture.
 * Lists are created in initializers or constructors, so they are never null even when the XML has
 * no matching elements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Serializable]
    [XmlRoot("FamilyGroup")]
    public class ExternalResourceFamilyGroup
    {
        internal const string DefaultName = "DEFAULT";

        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("LanguageVersion")]
        public List<ExternalResourceLanguageVersion> LanguageVersions { get; private set; } = new List<ExternalResourceLanguageVersion>();

        /// <summary>
        /// Tries four case-insensitive lookups in turn and returns the first hit: exact culture
        /// name, then two-letter language, then any entry starting with that language plus a
        /// hyphen, then the DEFAULT entry. It returns null if none match. Within each step the
        /// first matching entry in XML order wins. Example: for de-AT with entries de-DE and
        /// DEFAULT, the first two steps fail and the prefix step returns de-DE.
        /// </summary>
        public string GetFileName(CultureInfo culture)
        {
            // Attempt specific culture first
            string cultureId = culture.Name;

            var v = this.LanguageVersions.FirstOrDefault(g => string.Compare(g.Language, cultureId, StringComparison.OrdinalIgnoreCase) == 0);

            if (v != null)
                return v.FileName;

            // Fallback to neutral culture
            cultureId = culture.TwoLetterISOLanguageName;

            v = this.LanguageVersions.FirstOrDefault(g => string.Compare(g.Language, cultureId, StringComparison.OrdinalIgnoreCase) == 0);

            if (v != null)
                return v.FileName;

            // Fallback to any culture with the same prefix 
            // IMPORTANT: I assume that localization files are prefixed as "en-GB", ect.  
            cultureId = culture.TwoLetterISOLanguageName + "-";

            v = this.LanguageVersions.FirstOrDefault(g => g.Language.StartsWith(cultureId, StringComparison.OrdinalIgnoreCase));

            if (v != null)
                return v.FileName;

            // Fallback to Default
            v = this.LanguageVersions.FirstOrDefault(g => string.Compare(g.Language, DefaultName, StringComparison.OrdinalIgnoreCase) == 0);

            if (v != null)
                return v.FileName;

            return null;
        }

        /// <summary>
        /// Returns only the DEFAULT entry's file name, ignoring culture, or null when the group has
        /// no such entry.
        /// </summary>
        public string GetDefaultFile()
        {
            return this.LanguageVersions.FirstOrDefault(g => string.Compare(g.Language, DefaultName, StringComparison.OrdinalIgnoreCase) == 0)?.FileName;
        }
    }

    [Serializable]
    [XmlRoot("FamilyMap")]
    public class ExternalResourceFamilyMap
    {
        [XmlElement("FamilyGroupDefinition")]
        public List<ExternalResourceFamilyGroupDefinition> FamilyGroups { get; private set; } = new List<ExternalResourceFamilyGroupDefinition>();
    }

    [Serializable]
    [XmlRoot("FamilyGroupDefinition")]
    public class ExternalResourceFamilyGroupDefinition
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Family")]
        public List<ExternalResourceFamily> Families { get; private set; } = new List<ExternalResourceFamily>();
    }

    [Serializable]
    [XmlRoot("Family")]
    public class ExternalResourceFamily
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    [Serializable]
    [XmlRoot(ElementName = "LanguageVersion")]
    public class ExternalResourceLanguageVersion
    {
        internal const string DefaultLanguage = "DEFAULT";

        [XmlAttribute]
        public string Language { get; set; }

        /// <summary>
        /// HIStyle and HIFittingLevel are matched exactly by the resolver's style and fitting level
        /// overload; the other lookups ignore them.
        /// </summary>
        [XmlAttribute]
        public string HIStyle { get; set; }

        [XmlAttribute]
        public string HIFittingLevel { get; set; }

        [XmlAttribute("Filename")]
        public string FileName { get; set; }
    }

    [Serializable]
    [XmlRoot(ElementName = "File")]
    public class ExternalResourceLogicalFile
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlElement("FamilyGroup")]
        public List<ExternalResourceFamilyGroup> FamilyGroups { get; private set; }

        public ExternalResourceLogicalFile()
        {
            this.FamilyGroups = new List<ExternalResourceFamilyGroup>();
        }
    }

    [Serializable]
    [XmlRoot(ElementName = "FileMap")]
    public class ExternalResourceFileMap
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlElement("FamilyMap")]
        public ExternalResourceFamilyMap FamilyMap { get; set; }

        [XmlElement("File")]
        public List<ExternalResourceLogicalFile> Files { get; private set; }

        public ExternalResourceFileMap()
        {
            this.Files = new List<ExternalResourceLogicalFile>();
        }

        /// <summary>
        /// Uses an ordinal, case-sensitive match on Id. An unknown id logs an error and yields null
        /// instead of throwing, and the resolver checks for that null.
        /// </summary>
        public ExternalResourceLogicalFile this[string fileId]
        {
            get
            {
                var file = this.Files.FirstOrDefault(g => g.Id == fileId);

                if (file == null)
                    this.Logger<ExternalResourceFileMap>().Error("Requested a logical resource ({0}) that is not in the {1} external resource file map.", fileId, this.Id);

                return file;
            }
        }
    }
}
