/*
 * Loads, from an embedded XML resource, the mapping specifications for either the adult or the
 * pediatric section, and answers lookups against them. The constructor fixes the section and then
 * reads the resource once, so every indexer works on the table built there. Each specification
 * becomes a key/value dictionary filed under its name and map version. The option-aware indexer
 * narrows candidates by option text and falls back to the plain key lookup. The dotted-name
 * indexer splits a full name and then uses that same plain lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public class PrescriptionUnitMapping
    {
        private string XmlSection {
            get;
        }
        public PrescriptionUnitMapping(FittingMode fittingMode, string xmlFilename)
        {
            // Any mode other than Adult selects the Pediatric section.
            XmlSection = fittingMode == FittingMode.Adult ? "Adult" : "Pediatric";
            ReadMappingXml(xmlFilename);
        }

        private IDictionary<(string variation, int mapVersion), IDictionary<string, string>> Mapping { get; set; }

        public string this[string variation, string valueKey, int mapVersion, params string[] options]
        {
            get
            {
                // Every key of the form "valueKey#Options" is a candidate; longer keys that only
                // share valueKey as a prefix are not.
                foreach (var m in Mapping[(variation, mapVersion)].Where(m => m.Key.StartsWith(valueKey + "#", StringComparison.OrdinalIgnoreCase)))
                {
                    if (m.Key.Contains("#"))
                    {
                        // Only the text after the last '#' is matched, and the match is a plain
                        // substring test, so an option "Loud" also matches "VeryLoud".
                        var optionsFromKey = m.Key.Split('#').Last();
                        var selectedOptions = options.Where(option => !string.IsNullOrEmpty(option));
                        // This starts false, so a call whose options are all null or empty never
                        // returns a keyed entry and drops to the plain lookup. Every non-empty
                        // option must be found in the key's options text. For example, key
                        // "Gain#Left,Soft" matches options ("Left", "") but not ("Left", "Loud").
                        var submitOption = false;
                        foreach (var selectedOption in selectedOptions) 
                        {
                            submitOption = optionsFromKey.Contains(selectedOption);
                            if (!submitOption) break;
                        }
                        if (submitOption)
                        {
                          return  m.Value;
                        }
                    }
                }
                // This resolves to the non-params indexer below, which throws KeyNotFoundException
                // when valueKey has no plain entry for this variation and version.
                return this[variation, valueKey, mapVersion];
            }
        }

        /// <summary>
        /// Both lookups use dictionary indexers, so an unknown (variation, mapVersion) pair or an
        /// unknown key throws KeyNotFoundException rather than returning null.
        /// </summary>
        public string this[string variation, string valueKey, int mapVersion = 0] => Mapping[(variation, mapVersion)][valueKey];

        public string this[string variation, int mapVersion]
        {
            get
            {
                // The name is split at the last dot, so "PTM.Gain.High" gives label "PTM.Gain" and
                // key "High". A name without a dot gives -1, and Substring then throws.
                var indexOfLastDot = variation.LastIndexOf('.');
                var label = variation.Substring(0, indexOfLastDot);
                var value = variation.Substring(indexOfLastDot + 1);
                return this[label, value, mapVersion];
            }
        }

        /// <summary>
        /// Keys are prefixed with the variation unless keyPartOnly is set, so key "Low" becomes
        /// "Gain.Low". A value that cannot be converted to TValue makes ChangeType throw.
        /// </summary>
        public Dictionary<string, TValue> GetDictionaryOfVariation<TValue>(string variation, bool keyPartOnly = false, int mapVersion = 0)
        {
            // The cast relies on ReadMappingXml building Dictionary instances. Each value is
            // converted with the invariant culture, so numeric text does not depend on the locale.
            return (Mapping[(variation, mapVersion)] as Dictionary<string, string>)
                .Select(m => new
                {
                    key = keyPartOnly ? FormattableString.Invariant($"{m.Key}") : FormattableString.Invariant($"{variation}.{m.Key}"),
                    value = (TValue)Convert.ChangeType(m.Value, typeof(TValue), CultureInfo.InvariantCulture)
                })
                .ToDictionary(k => k.key, v => v.value);
        }

        private void ReadMappingXml(string xmlFilename)
        {
            var asm = typeof(PrescriptionUnitMapping).Assembly;
            // Single throws unless exactly one resource name ends with the file name, ignoring
            // case.
            var fullResourceName = asm.GetManifestResourceNames().Single(n => n.EndsWith(xmlFilename, StringComparison.OrdinalIgnoreCase));
            using (var xmlStream = asm.GetManifestResourceStream(fullResourceName))
            {
                // Only MappingSpecification elements under the chosen section are read, and a
                // missing MapVersion counts as 0. A non-empty Options attribute is appended to the
                // key after '#', so keyed and plain entries can share a Key. Duplicate keys within
                // a specification, or a repeated name and version pair, make ToDictionary throw.
                Mapping = XDocument.Load(xmlStream).Descendants(XmlSection).Descendants("MappingSpecification").Select(d => new
                {
                    Name = d.Element("Name")?.Value,
                    MapVersion = d.Element("MapVersion")?.Value != null ? int.Parse(d.Element("MapVersion")?.Value) : 0,
                    Mapping = (IDictionary<string, string>)d.Descendants("KeyValue").Select(kv => new
                    {
                        Key = string.IsNullOrEmpty(kv.Attribute("Options")?.Value) ? kv.Attribute("Key")?.Value : kv.Attribute("Key")?.Value + "#" + kv.Attribute("Options")?.Value,
                        Val = kv.Value
                    })
                        .ToDictionary(a => a.Key, a => a.Val)
                })
                .ToDictionary(k => (k.Name, k.MapVersion), v => v.Mapping);
            }
        }
    }
}
