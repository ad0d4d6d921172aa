/*
 * Keeps one command's or event's parameter definitions keyed by name, and maps contract type names
 * to CLR types with optional string converters. GetParameters filters by the ParameterType kind.
 * ConvertToValueType turns a definition's initial value text into a typed value, falling back to
 * the enumeration map when parsing throws FormatException. Type lookups by CLR type scan this
 * table for the first matching entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class ParameterSpecification
    {
        /// <summary>
        /// Entries without a Converter yield the raw string. Vector and VectorInt both map to
        /// int[]. Binary turns each character into one byte, e.g. "AB" becomes {65, 66}.
        /// </summary>
        private static readonly Dictionary<string, TypeConversionDefinition> supportedTypes = new Dictionary<string, TypeConversionDefinition>
        {

            { "Int", new TypeConversionDefinition { Type = typeof(int), Converter = (value) => Convert.ToInt32(value) } },
            { "String",  new TypeConversionDefinition { Type = typeof(string) } },
            { "Boolean", new TypeConversionDefinition { Type = typeof(bool), Converter = (value) => Convert.ToBoolean(value) } },
            { "Binary",  new TypeConversionDefinition { Type = typeof(byte[]), Converter = (value) => value.ToCharArray().Select(Convert.ToByte).ToArray() } },
            { "CBORBinary",  new TypeConversionDefinition { Type = typeof(Dictionary<string, object>) } },
            { "Vector",  new TypeConversionDefinition { Type = typeof(int[]) } },
            { "VectorInt",  new TypeConversionDefinition { Type = typeof(int[]) } },
            { "Matrix",  new TypeConversionDefinition { Type = typeof(int[][]) } },
        };

        public bool IsEmpty() => !parameterDefinitions.Any();

        private readonly Dictionary<string, ParameterDefinition> parameterDefinitions = new Dictionary<string, ParameterDefinition>();

        public ParameterSpecification(params IEnumerable<ParameterDefinition>[] parameters)
        {
            // Each sequence becomes a dictionary first, so a duplicate name within one sequence
            // throws there. A duplicate across sequences throws at Add; both throw
            // ArgumentException.
            foreach (var definition in parameters.SelectMany(definitions => definitions.ToDictionary(p => p.Name, p => p)))
            {
                parameterDefinitions.Add(definition.Key, definition.Value);
            }
        }

        public IEnumerable<ParameterDefinition> GetParameters(params string[] parameterTypes)
        {
            // Deferred query; a parameter matches when its kind equals any of the given strings.
            return parameterDefinitions.Where(p => parameterTypes.Contains(p.Value.ParameterType)).Select(p => p.Value);
        }

        public ParameterDefinition GetParameter(string parameterName)
        {
            if (!parameterDefinitions.TryGetValue(parameterName, out var parameter))
            {
                throw new ArgumentOutOfRangeException("Parameter not found: " + parameterName);
            }

            return parameter;
        }

        public bool TryGetParameter(string parameterName, out ParameterDefinition parameter)
        {
            return parameterDefinitions.TryGetValue(parameterName, out parameter);
        }

        public static Type ComputeType(string parameterType)
        {
            if (!supportedTypes.TryGetValue(parameterType, out var typeDefinition))
            {
                throw new InvalidOperationException("Unsupported type: " + parameterType);
            }

            return typeDefinition.Type;
        }

        public static object ConvertToValueType(ParameterDefinition definition)
        {
            // Matches by CLR type, not by contract name; the error message reports the parameter
            // kind, e.g. "input", not the type.
            var typeDefinition = supportedTypes.Values.FirstOrDefault(v => v.Type == definition.ValueType);
            if (typeDefinition == null)
            {
                throw new InvalidOperationException("Unsupported type: " + definition.ParameterType);
            }

            try
            {
                // Types without a Converter return the value text unchanged as a string.
                return typeDefinition.Converter?.Invoke(definition.Value) ?? definition.Value;
            }
            catch (FormatException)
            {
                // For example, an "Int" parameter with Value "Busy" fails Convert.ToInt32, then
                // yields 2 if Enumerations has Busy=2; otherwise the FormatException is rethrown.
                if (definition.Enumerations.TryGetValue(definition.Value, out var val))
                {
                    return val;
                }

                throw;
            }
        }

        /// <summary>
        /// Same type lookup and conversion as ConvertToValueType, but for a bare type and string,
        /// with no enumeration fallback.
        /// </summary>
        public static object ConvertToEmulatorValueType(Type valueType, string value)
        {
            var typeDefinition = supportedTypes.Values.FirstOrDefault(v => v.Type == valueType);
            if (typeDefinition == null)
            {
                throw new InvalidOperationException("Unsupported type.");
            }

            return typeDefinition.Converter?.Invoke(value) ?? value;
        }
    }
}
