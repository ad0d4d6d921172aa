/*
 * Wraps one CommandDefinition and holds the state of a single invocation: input values, decoded
 * outputs and the last encoded length. Construction seeds default values for input and local
 * parameters. Callers then set inputs through SetInput or SetInputs. EncodeRequest serializes the
 * parameter values with an Encoder built from the definition, DecodeResponse replaces Output with
 * decoded values, and GetResult or GetOutputs read those values back. Enumerated int parameters
 * accept and return enum names as strings, translated through each parameter's Enumerations map.
 * The metadata flags and CheckCommand are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    public class InternalHICommand : IInternalHICommand, IHICommand
    {
        private readonly CommandDefinition definition;

        /// <summary>
        /// Written only by EncodeRequest, so it stays 0 until the first encode.
        /// </summary>
        private int resultLength;

        /// <summary>
        /// Holds current values of both input and local parameters by name; locals are hidden from
        /// Input but are handed to the encoder and decoder.
        /// </summary>
        private IDictionary<string, object> parameters = new Dictionary<string, object>();

        public string Name => definition.Name;

        public IReadOnlyDictionary<string, object> Output { get; private set; } = new Dictionary<string, object>();

        internal InternalHICommand(CommandDefinition commandDefinition)
        {
            definition = commandDefinition ?? throw new ArgumentNullException(nameof(commandDefinition));

            foreach (var inputParameterDefinition in definition.Parameters.GetParameters("input", "local"))
            {

                // Stores the Type object as a placeholder; each branch below overwrites it, so it
                // never remains as the value.
                parameters[inputParameterDefinition.Name] = inputParameterDefinition.ValueType;

                // Process init value.
                if (!string.IsNullOrEmpty(inputParameterDefinition.Value))
                {
                    // A non-empty initial value from the contract wins, e.g. an "Int" parameter
                    // with Value "5" starts as int 5.
                    parameters[inputParameterDefinition.Name] = ParameterSpecification.ConvertToValueType(inputParameterDefinition);
                }
                else if (inputParameterDefinition.ValueType.GetTypeInfo().IsValueType)
                {
                    // Value types start at their zero value, e.g. int 0 and bool false.
                    parameters[inputParameterDefinition.Name] = Activator.CreateInstance(inputParameterDefinition.ValueType);
                }
                else if (inputParameterDefinition.ValueType.IsArray)
                {
                    // Arrays start empty rather than null, e.g. int[] gets length 0 and int[][]
                    // gets a zero-length array of int[].
                    parameters[inputParameterDefinition.Name] = Array.CreateInstance(inputParameterDefinition.ValueType.GetElementType(), 0);
                }
                else
                {
                    // Remaining reference types, such as string and dictionary parameters, start
                    // as null.
                    parameters[inputParameterDefinition.Name] = null;
                }
            }

            if (commandDefinition.Check != null)
            {
                CheckCommand = new HICheckStatusCommand(commandDefinition.Check);
            }

            // Only "input" parameters are checked here, so metadata on a local parameter does not
            // set this flag.
            HasInputMetadata = definition.Parameters.GetParameters("input").Any(p => p.Metadata != null);
            HasOutputMetadata = definition.Parameters.GetParameters("output").Any(p => p.Metadata != null);
        }

        /// <inheritdoc/>
        public void SetOutput(string name, object value)
        {
            ((Dictionary<string, object>)Output)[name] = value;
        }

        /// <summary>
        /// Checks run in order: the name must exist (GetParameter throws otherwise) and be an
        /// input. Then a string for an enumerated parameter is mapped to its int, e.g. "On" becomes
        /// 1 when the map has On=1. A string for an int parameter with metadata is stored raw.
        /// Anything else must have exactly the parameter's type, so a long for an int parameter is
        /// rejected. An int for an enumerated parameter must be one of the map's values.
        /// </summary>
        public void SetInput(string name, object value)
        {
            var inputParameter = definition.Parameters.GetParameter(name);

            if (inputParameter.ParameterType != "input")
            {
                throw new ArgumentException("Parameter is not an input parameter", nameof(name));
            }

            if (value is string stringValue && inputParameter.Enumerations.Any())
            {
                if (inputParameter.ValueType == typeof(int))
                {
                    if (!inputParameter.Enumerations.TryGetValue(stringValue, out var intValue))
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), $"The enumeration: '{value}' is not valid. Valid enumerations are: {string.Join(", ", inputParameter.Enumerations.Keys)}");
                    }

                    parameters[name] = intValue;
                }
                else
                {
                    // A string was given for an enumerated parameter whose declared type is not
                    // int.
                    throw new InvalidOperationException("Inconsistent parameter definition!");
                }
            }
            else if (!string.IsNullOrEmpty(inputParameter.Metadata) && inputParameter.ValueType == typeof(int) && value is string)
            {
                // Placed before the type check, so a string value for an int parameter with
                // metadata bypasses the exact-type rule below.
                parameters[name] = value;
            }
            else if (value.GetType() != inputParameter.ValueType)
            {
                var metadataOperation = string.IsNullOrEmpty(inputParameter.Metadata)
                    ? "N/A"
                    : inputParameter.Metadata;
                throw new ArgumentException($"Value is of wrong type. Actual: {value.GetType()}, Expected: {inputParameter.ValueType}, Metadata operation: {metadataOperation}", nameof(value));
            }
            else if (inputParameter.ValueType == typeof(int) && inputParameter.Enumerations.Any() && !inputParameter.Enumerations.Values.Contains((int)value))
            {
                throw new ArgumentOutOfRangeException(nameof(value), $"The enumeration: '{value}' is not valid. Valid enumerations are: {string.Join(", ", inputParameter.Enumerations.Keys)}");
            }
            else
            {
                parameters[name] = value;
            }
        }

        /// <summary>
        /// Reverses the enum translation: it reads the current int input and returns its name, e.g.
        /// 1 becomes "On" when the map has On=1.
        /// </summary>
        public string GetInputEnumValue(string inputParameterName)
        {
            var inputParameter = definition.Parameters.GetParameter(inputParameterName);
            if (inputParameter.ParameterType != "input")
            {
                throw new ArgumentException("Parameter is not an input parameter", nameof(inputParameterName));
            }
            if (!Input.ContainsKey(inputParameterName))
            {
                throw new ArgumentException("The input parameter was not found", nameof(inputParameterName));
            }
            if(Input[inputParameterName] == null)
            {
                throw new ArgumentException("The input parameter was not set", inputParameterName);
            }

            // Convert.ToInt32 also accepts a numeric string, such as one stored through the
            // metadata branch of SetInput.
            var inputValue = Convert.ToInt32(Input[inputParameterName]);
            if (!inputParameter.Enumerations.Any(e => e.Value == inputValue))
            {
                throw new ArgumentException($"No enumeration value for input value = {inputValue}. Valid enums are [{string.Join(",", inputParameter.Enumerations.Keys)}]");
            }

            // The Any check above guarantees a match; Single still throws if two names share this
            // value.
            var inputEnum = inputParameter.Enumerations.Single(e => e.Value == inputValue);
            return inputEnum.Key;
        }

        /// <inheritdoc/>
        public void SetInputs(params object[] values)
        {
            // Values are positional by each parameter's Index, not by dictionary order. For
            // example, inputs A (Index 0) and B (Index 1) with SetInputs(x, y) give A=x and B=y.
            // An array shorter than the highest index throws IndexOutOfRangeException.
            var inputParameterDefinitions = definition.Parameters
                .GetParameters("input")
                .ToDictionary(p => p.Name, p => p.Index);

            foreach (var set in inputParameterDefinitions)
            {
                SetInput(set.Key, values[set.Value]);
            }
        }

        /// <summary>
        /// Sorted by Index; Output must hold every output name, else the indexer throws
        /// KeyNotFoundException, so call this after DecodeResponse or after SetOutput for each
        /// output.
        /// </summary>
        public object[] GetOutputs()
        {
            return definition.Parameters
                .GetParameters("output")
                .OrderBy(p => p.Index)
                .Select(parameter => Output[parameter.Name])
                .ToArray();
        }

        /// <summary>
        /// When T is string and the output has enumerations, the stored int is mapped to its name.
        /// Otherwise the value is converted with Convert.ChangeType in invariant culture, e.g. a
        /// stored int 7 read as long gives 7L. A null stored value throws ArgumentNullException.
        /// </summary>
        public T GetResult<T>(string name)
        {
            var outputParameter = definition.Parameters.GetParameter(name);

            if (outputParameter.ParameterType != "output")
            {
                throw new ArgumentException("Parameter is not an output parameter", nameof(name));
            }

            if (typeof(T) == typeof(string) && outputParameter.Enumerations.Any())
            {
                if (outputParameter.ValueType == typeof(int))
                {
                    var enumValue = (int)Output[name];
                    var name1 = outputParameter.Enumerations.Single(e => e.Value == enumValue).Key;
                    return (T)Convert.ChangeType(name1, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    throw new InvalidOperationException("Inconsistent parameter definition!");
                }
            }
            else
            {
                var value = Output[name];
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(name));
                }
                return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Rebuilt as a new dictionary on every access and limited to "input" parameters, so local
        /// values never appear here.
        /// </summary>
        public IReadOnlyDictionary<string, object> Input => definition.Parameters.GetParameters("input").ToDictionary(outputParameter => outputParameter.Name, outputParameter => parameters[outputParameter.Name]);

        public object Context { get; set; }

        public string Codec => definition.Codec;

        public int ServiceId => definition.ServiceId;

        public byte OperationCode => definition.OperationCode;

        public bool Concatenable => definition.Concatenable;

        public bool CombinedStatus => definition.CombinedStatus;

        public int MaxConcatenations => definition.MaxConcatenations;

        public bool Combinable => definition.Combinable;

        public IEnumerable<CommandStatusCode> StatusCodes => definition.StatusCodes;

        public int ResultLength => resultLength;

        public bool RequireTransaction => definition.RequireTransaction;

        public byte[] EncodeRequest() => EncodeRequest(null, null);

        /// <inheritdoc/>
        public byte[] EncodeRequest(ILogger logger, string operationName)
        {
            // Nothing to encode - return empty array
            if (definition.Encoder == null)
            {
                // Reset so ResultLength does not keep the length from an earlier encode.
                resultLength = 0;
                return Array.Empty<byte>();
            }

            // A new Encoder is constructed from the definition's encoder on every call, and its
            // ResultLength after encoding becomes this command's ResultLength.
            var encoder = new Encoder(definition.Encoder as Encoder);
            var result = encoder.Encode(parameters, logger, operationName);
            resultLength = encoder.ResultLength;
            return result;
        }

        public void DecodeResponse(IEnumerable<byte> response)
        {
            DecodeResponse(response, null, null);
        }

        /// <inheritdoc/>
        public void DecodeResponse(IEnumerable<byte> response, ILogger logger, string operationName)
        {
            var decoder = new Decoder(definition.Decoder as Decoder);
            // Output is replaced wholesale, discarding earlier SetOutput or decode values; the
            // decoder also receives the current input and local values.
            Output = decoder.Decode(response, parameters as IReadOnlyDictionary<string, object>, logger, operationName);
        }

        public IHICheckStatusCommand CheckCommand { get; }

        /// <inheritdoc/>
        public IReadOnlyDictionary<string, Type> OutputParameterDefinitions => definition.Parameters
            .GetParameters("output")
            .ToDictionary(p => p.Name, p => p.ValueType);

        public IReadOnlyDictionary<string, Type> InputParameterDefinitions => definition.Parameters
            .GetParameters("input")
            .ToDictionary(p => p.Name, p => p.ValueType);

        public bool HasInputMetadata { get; private set; }

        public bool HasOutputMetadata { get; private set; }

        /// <inheritdoc/>
        public int BundlingIdentifier { get; set; }

        public bool HasOutputEnumerations(string parameterName)
        {
            // False for unknown names and for non-output parameters, not only for outputs without
            // enumerations.
            return definition.Parameters.GetParameters("output").Any(o => o.Name == parameterName && o.Enumerations.Any());
        }

        /// <inheritdoc/>
        public bool TryGetMetadata(string parameterName, out string metadata)
        {
            metadata = null;
            // Returns true only when the parameter exists and its metadata is non-null; empty
            // metadata still counts as true.
            if (definition.Parameters.TryGetParameter(parameterName, out var result))
            {
                metadata = result?.Metadata;
            }

            return metadata != null;
        }
    }
}
