/*
 * Maps the type names used in workflow XML definitions to the CLR types that carry their values,
 * and exposes the map read-only. The parameterless constructor keeps the full built-in table. The
 * other constructor narrows the table to the names a definition declares, and rejects any declared
 * name the table lacks. All dictionary members forward to the one private map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Syrora.MpHal.WorkflowProcessor.Xml;

namespace Syrora.MpHal.WorkflowProcessor
{
    public class VariablesCollection : IReadOnlyDictionary<string, Type>
    {
        /// <summary>
        /// Built-in table of 16 entries. MatrixDouble and Spectrum both map to double[][], so
        /// several names can share one CLR type. Keys compare ordinally and are case-sensitive.
        /// </summary>
        private readonly Dictionary<string, Type> variables = new Dictionary<string, Type>
        {
            { "UByte", typeof(byte) },
            { "Double", typeof(double) },
            { "VectorDouble", typeof(double[]) },
            { "MatrixDouble", typeof(double[][]) },
            { "Spectrum", typeof(double[][]) },
            { "Int", typeof(int) },
            { "UInt", typeof(uint) },
            { "VectorInt", typeof(int[]) },
            { "MatrixInt", typeof(int[][]) },
            { "String", typeof(string) },
            { "Boolean", typeof(bool) },
            { "Binary", typeof(byte[]) },
            { "VectorBinary", typeof(byte[][]) },
            { "Complex", typeof(Complex) },
            { "VectorComplex", typeof(Complex[]) },
            { "MatrixComplex", typeof(Complex[][]) }
        };

        public VariablesCollection()
        {
           /* no availableTypes defined */
        }

        public VariablesCollection(IEnumerable<VariableTypeXml> variableTypes)
        {
            ArgumentNullException.ThrowIfNull(variableTypes);
            var availableTypes = variableTypes.Select(vt => vt.Name);
            // Keeps only the built-in entries whose name is declared. For example, declaring Int
            // and String gives Count 2.
            variables = variables.Where(kv => availableTypes.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);
            /* check all avalibleType is found in variables */
            foreach (var name in availableTypes) {
                // A declared name with no built-in entry, such as Float, throws here. Matching is
                // case-sensitive, so int is rejected as well.
                if (!variables.Any(v => v.Key.Equals(name))) {
                    throw new InvalidOperationException("Unsupported type: " + name);
                }
            }
        }

        public bool ContainsKey(string key) => variables.ContainsKey(key);

        public IEnumerable<string> Keys => variables.Keys;

        public bool TryGetValue(string key, out Type value) => variables.TryGetValue(key, out value);

        public IEnumerable<Type> Values => variables.Values;

        public Type this[string key] => variables[key];

        public int Count => variables.Count;

        public IEnumerator<KeyValuePair<string, Type>> GetEnumerator() => variables.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => variables.GetEnumerator();
    }
}
