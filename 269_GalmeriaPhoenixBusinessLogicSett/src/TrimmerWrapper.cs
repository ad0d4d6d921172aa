/*
 * Pairs a path with a trimmer type from XML and compares by value, so instances with equal
 * attributes are equal and hash alike.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine {
    public sealed class TrimmerWrapper {
        [XmlAttribute]
        public string Path { get; set; }

        [XmlAttribute]
        public string TrimmerType { get; set; }

        public override int GetHashCode() {
            // Null fields hash as empty strings, so null and "" hash alike even though Equals
            // tells them apart.
            return (Path ?? string.Empty).GetHashCode() ^ (TrimmerType ?? string.Empty).GetHashCode();
        }
        public override bool Equals(object obj) {
            var other = obj as TrimmerWrapper;
            return other != null && Equals(other);
        }
        public bool Equals(TrimmerWrapper other) {
            // A null field matches only a null field; with other null, a non-null Path compares
            // against null and yields false.
            var pathMatch = Path == null ? (other?.Path == null) : Path.Equals(other?.Path);
            var trimmerTypeMatch = TrimmerType != null ? TrimmerType.Equals(other?.TrimmerType) : (other?.TrimmerType == null);
            return pathMatch && trimmerTypeMatch;
        }
    }
}
