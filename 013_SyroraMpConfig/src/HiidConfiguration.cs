/*
 * Pairs a HIID version with a read-only, string-keyed property dictionary.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpConfig
{
    public class HiidConfiguration
    {
        public Version HiidVersion { get; set; }
        public IReadOnlyDictionary<string, object> Properties { get; set; }
    }
}
