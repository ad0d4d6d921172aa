/*
 * Reads an XML file with a NEBULA root into nested classes using XmlSerializer. Each named
 * settings assembly holds configurations keyed by device, firmware and version, and each
 * configuration lists its settings files. Load must run before Validate, because Validate reads
 * the m_NebulaElement tree that Load fills. Validate checks two things: assembly names are unique
 * across the file, and no two configurations in one assembly share the same
 * device-firmware-version combination. It reports the first problem it finds through its ref
 * string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;


namespace Galmeria.Cosmos
{
    /// <summary>
    /// The Settings Assembly file is used to connect what settings should be assembled to different products and firmwares
    /// </summary>
    public class SettingsAssemblyFile
    {
        /// <summary>
        /// The root maps to the NEBULA element, and each SETTINGSASSEMBLY child becomes one entry
        /// of the list.
        /// </summary>
        [XmlRoot("NEBULA")]
        public class CNebulaElement
        {
            [XmlElement("SETTINGSASSEMBLY")]
            public List<CSettingsAssembly> m_SettingsAssemblyList;
        }

        public class CSettingsAssembly
        {
            [XmlAttribute("name")]
            public string m_sName;
            [XmlElement("CONFIGURATION")]
            public List<CConfiguration> m_ConfigurationList;
        }

        public class CConfiguration
        {
            [XmlAttribute("device")]
            public string m_sDevice;
            [XmlAttribute("firmware")]
            public string m_sFirmware;
            [XmlAttribute("version")]
            public string m_sVersion;
            [XmlAttribute("definition")]
            public string m_sDefinition;
            [XmlElement("SETTINGS")]
            public List<CSettings> m_SettingsList;
            /// <summary>
            /// Joins the three attributes with hyphens, so device "A", firmware "B" and version "1"
            /// give "A-B-1".
            /// </summary>
            public string ComboName()
            {
                return m_sDevice + "-" + m_sFirmware + "-" + m_sVersion;
            }
        }

        public class CSettings
        {
            [XmlAttribute("file")]
            public string m_sFile;
        }

        public CNebulaElement m_NebulaElement;

        public void Load(string FileName)
        {
            StreamReader reader = new StreamReader(FileName);             // Load filestream - do not reference, relative path outside scope of folders..
            // The finally block closes the reader even when deserialization throws, and the
            // exception still reaches the caller.
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(CNebulaElement));
                m_NebulaElement = (CNebulaElement)ser.Deserialize(reader);
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// s is written only when a check fails; on success the caller's value is left as it was.
        /// </summary>
        public bool Validate(ref string s)
        {
            // Validate the uniqueness of the assembly names
            HashSet<string> TmpAssemblyNames = new HashSet<string>();
            foreach (CSettingsAssembly assembly in m_NebulaElement.m_SettingsAssemblyList)
            {
                TmpAssemblyNames.Add(assembly.m_sName);
            }

            // The set drops repeated names, so a smaller count means a repeat: names A, B, A give
            // a set of 2 against a list of 3.
            if (TmpAssemblyNames.Count != m_NebulaElement.m_SettingsAssemblyList.Count)
            {
                s = "Each Settings Assembly in file must have unique names";
                return false;
            }

            // Validate the uniqueness of combinations
            foreach (CSettingsAssembly assembly in m_NebulaElement.m_SettingsAssemblyList)
            {
                // The set is cleared for each assembly, so combinations must be unique only inside
                // one assembly, not across assemblies.
                TmpAssemblyNames.Clear();
                foreach (CConfiguration conf in assembly.m_ConfigurationList)
                {
                    string sComboName = conf.ComboName();
                    TmpAssemblyNames.Add(sComboName);
                }

                if (TmpAssemblyNames.Count != assembly.m_ConfigurationList.Count)
                {
                    s = "Assembly " + assembly.m_sName + " have configurations with identical combination of attributes device+firmware+version";
                    return false;
                }
            }

                return true;
        }
    }
}
