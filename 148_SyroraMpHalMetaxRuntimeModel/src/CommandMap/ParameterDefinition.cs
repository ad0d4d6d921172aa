/*
 * Holds one parameter's position, name, initial value text, CLR type, enum name-to-int map, kind
 * ("input", "local" or "output") and optional metadata.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class ParameterDefinition
    {
        public int Index { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public Type ValueType { get; set; }

        public IDictionary<string, int> Enumerations { get; set; }

        public string ParameterType { get; set; }

        public string Metadata { get; set; } = null;
    }
}
