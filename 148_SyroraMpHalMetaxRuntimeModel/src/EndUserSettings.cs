/*
 * Holds one set of end user settings. It records the access string, RAM location, scope name, id
 * and a read-only dictionary of named values. Scope and Id are fixed at construction, while the
 * other properties can be replaced later.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    public class EndUserSettings
    {
        public EndUserSettings(string access, RamLocation ramLocation, string scope, int id, IReadOnlyDictionary<string, object> eusValues)
        {
            Access = access;
            RamLocation = ramLocation;
            Scope = scope;
            Id = id;
            this.Values = eusValues;
        }

        public string Scope { get; }
        public int Id { get; }
        /// <summary>
        /// Only the dictionary reference can be swapped; the read-only interface offers no way to
        /// add or remove entries.
        /// </summary>
        public IReadOnlyDictionary<string, object> Values { get; set; }
        public RamLocation RamLocation { get; set;  }
        public string Access { get; set; }
    }
}
