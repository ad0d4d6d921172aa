/*
 * XML shape of one action or function parameter: a name, a type name, an optional dimensions
 * string and a list of restriction values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml.Serialization;

namespace Syrora.MpHal.WorkflowProcessor.Xml
{
    public class ParameterXml
    {
        private static readonly char[] paramSplitComma = [','];

        public ParameterXml()
        {
            Restrictions = new Collection<RestrictionXml>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute("Type")]
        public string XmlType { get; set; }

        [XmlAttribute("Dimensions")]
        public string DimensionsXml { get; set; }

        [XmlArray("Restrictions", Namespace = ""), XmlArrayItem("Restriction", Namespace = "")]
        public Collection<RestrictionXml> Restrictions { get; set; }

        /// <summary>
        /// Rebuilt on every read. Brackets are stripped, the rest is split on commas with empty
        /// parts dropped, and each part is parsed as an invariant integer keyed by its position.
        /// For example, [3,4] gives {0:3, 1:4}. A null or blank string gives an empty map, and a
        /// non-numeric part throws FormatException.
        /// </summary>
        [XmlIgnore]
        public IReadOnlyDictionary<int, int> Dimensions
        {
            get
            {
                var dict = new Dictionary<int, int>();
                if (!string.IsNullOrWhiteSpace(this.DimensionsXml)) {
                    var indexer = 0;
                    foreach (var dim in this.DimensionsXml.Replace("[", string.Empty).Replace("]", string.Empty).Split(paramSplitComma, StringSplitOptions.RemoveEmptyEntries)) {
                        dict.Add(indexer++, int.Parse(dim, CultureInfo.InvariantCulture));
                    }
                }
                return dict;
            }
        }
    }
}
