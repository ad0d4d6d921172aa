/*
 * Represents one event type. The constructor seeds default values for the event's output
 * parameters by the same rules commands use for inputs. DecodeOutput decodes a payload with a
 * Decoder built from the definition, starting from those defaults. When any output is enumerated,
 * it then swaps enumerated int values for their names. Name and EventCode are copied at
 * construction, while ServiceId is read from the definition on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class InternalHIEvent : IHIEvent
    {
        private readonly EventDefinition definition;
        private IDictionary<string, object> parameters = new Dictionary<string, object>();

        internal InternalHIEvent(EventDefinition definition)
        {
            this.definition = definition;
            Name = definition.Name;
            EventCode = definition.EventCode;

            foreach (var outputParameterDefinition in this.definition.Parameters.GetParameters("output"))
            {
                // Type placeholder; each branch below overwrites it.
                parameters[outputParameterDefinition.Name] = outputParameterDefinition.ValueType;

                // Process init value.
                if (!string.IsNullOrEmpty(outputParameterDefinition.Value))
                {
                    parameters[outputParameterDefinition.Name] = ParameterSpecification.ConvertToValueType(outputParameterDefinition);
                }
                else if (outputParameterDefinition.ValueType.GetTypeInfo().IsValueType)
                {
                    parameters[outputParameterDefinition.Name] = Activator.CreateInstance(outputParameterDefinition.ValueType);
                }
                else if (outputParameterDefinition.ValueType.IsArray)
                {
                    parameters[outputParameterDefinition.Name] = Array.CreateInstance(outputParameterDefinition.ValueType.GetElementType(), 0);
                }
                else
                {
                    parameters[outputParameterDefinition.Name] = null;
                }
            }

            // A deferred LINQ query, re-evaluated over the definition each time it is enumerated.
            OutputParameterDefinitions = definition.Parameters.GetParameters("output").Select(p => p.Name);
        }

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public byte EventCode { get; }

        public int ServiceId => definition.ServiceId;

        /// <inheritdoc/>
        public IEnumerable<string> OutputParameterDefinitions { get; }

        public IReadOnlyDictionary<string, object> DecodeOutput(IEnumerable<byte> payload)
        {
            var decoder = new Decoder(definition.Decoder as Decoder);
            // This class writes parameters only in the constructor, so every decode starts from
            // the same defaults.
            var output = decoder.Decode(payload, parameters as IReadOnlyDictionary<string, object>);

            // Translation runs only if at least one output parameter has enumerations; otherwise
            // the decoder's dictionary is returned as is.
            if (definition.Parameters.GetParameters("output").Any(outputParameter => outputParameter.Enumerations.Any()))
            {
                return output.ToDictionary(kvp => kvp.Key, kvp =>
                {
                    // Each decoded key must be a known parameter (GetParameter throws otherwise)
                    // and must be an output.
                    var outputParameter = definition.Parameters.GetParameter(kvp.Key);

                    if(outputParameter.ParameterType != "output")
                    {
                        throw new InvalidOperationException("Parameter Key is not an output parameter");
                    }

                    if (outputParameter.Enumerations.Any() && outputParameter.ValueType == typeof(int))
                    {
                        // For example, a decoded 2 with map Idle=0, Busy=2 becomes "Busy"; a value
                        // missing from the map makes Single throw InvalidOperationException.
                        var enumValue = (int)kvp.Value;
                        var name = outputParameter.Enumerations.Single(e => e.Value == enumValue).Key;
                        return (object)Convert.ChangeType(name, typeof(string), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    return kvp.Value;
                });
            }

            return output;
        }
    }
}
