/*
 * Reads parameter and register declarations out of XML into a lookup and checks supplied value
 * dictionaries against it. The effect factory gives each Parameter element an explicit type and
 * optional dimensions. The formula-input factory copies type and dimensions from a named parameter
 * in earlier specifications, so those must be built first. The output factory records only
 * registers, leaving the parameter lookup empty. ValidateParameters requires every declared
 * parameter to be present with its exact type and size and no extra keys, and otherwise throws an
 * ArgumentException listing expected and actual entries.
 */
using System.Xml.Linq;

namespace Syrora.MpHal.EffectsTransformationEngine;
internal class ParameterSpecification
{
    /// <summary>
    /// Keyed by parameter name with the default comparer; a duplicate name in the XML makes Add
    /// throw ArgumentException.
    /// </summary>
    private readonly Dictionary<string, EffectParameter> effectParameters = new Dictionary<string, EffectParameter>();
    /// <summary>
    /// Filled only by CreateEffectOutputParameterSpecification; IsEmpty and ValidateParameters
    /// ignore it.
    /// </summary>
    private readonly List<RegisterDefinition> registers = new List<RegisterDefinition>();

    /// <summary>
    /// Maps the XML Type attribute to the runtime type ValidateParameters compares against; lookup
    /// is case-sensitive, and MatrixDouble and Spectrum both map to double[][].
    /// </summary>
    private static readonly Dictionary<string, Type> SupportedTypes = new Dictionary<string, Type>
        {
            { "Double", typeof(double) },
            { "VectorDouble", typeof(double[]) },
            { "MatrixDouble", typeof(double[][]) },
            { "Spectrum", typeof(double[][]) },
            { "Int", typeof(int) },
            { "VectorInt", typeof(int[]) },
            { "MatrixInt", typeof(int[][]) },
            { "String", typeof(string) },
            { "Boolean", typeof(bool) },
            { "Binary", typeof(byte[]) },
            { "Complex", typeof(System.Numerics.Complex) },
            { "VectorComplex", typeof(System.Numerics.Complex[]) },
            { "MatrixComplex", typeof(System.Numerics.Complex[][]) }
        };

    public static ParameterSpecification CreateEffectParameterSpecification(XElement specification, string elementName = "Parameter")
    {
        var parameterSpecification = new ParameterSpecification();
        // Descendants finds matching elements at any depth, not only direct children; Name and
        // Type must be present or .Value throws NullReferenceException.
        var parameterElements = specification.Descendants(elementName);
        foreach (var parameterElement in parameterElements)
        {
            var name = parameterElement.Attribute("Name").Value;
            var type = parameterElement.Attribute("Type").Value;
            var dimension = Array.Empty<int>();
            var dimensionAttribute = parameterElement.Attribute("Dimensions");
            if (dimensionAttribute != null)
            {
                // Brackets are trimmed before splitting, so '[3,4]' becomes [3,4] and '5' becomes
                // [5]; a non-numeric entry makes int.Parse throw FormatException.
                dimension = dimensionAttribute.Value.Trim(paramSplit).Split(',').Select(int.Parse).ToArray();
            }

            var parameter = new EffectParameter()
            {
                Name = name,
                ValueType = ComputeType(type),
                Dimensions = dimension
            };
            parameterSpecification.effectParameters.Add(name, parameter);
        }
        return parameterSpecification;
    }

    /// <summary>
    /// Each element's Link names a parameter in one of inputSources, which must therefore be built
    /// before this call; the new parameter takes that parameter's type and the same Dimensions
    /// array instance.
    /// </summary>
    internal static ParameterSpecification CreateFormulaInputParameterSpecification(List<ParameterSpecification> inputSources, XElement specification, string elementName)
    {
        var parameterSpecification = new ParameterSpecification();
        var parameterElements = specification.Descendants(elementName);
        foreach (var parameterElement in parameterElements)
        {
            var link = parameterElement.Attribute("Link").Value;
            var linkedParameter = LocateLinkedParameter(inputSources, link);

            var parameter = new EffectParameter()
            {
                Name = parameterElement.Attribute("Name").Value,
                Link = link,
                ValueType = linkedParameter.ValueType,
                Dimensions = linkedParameter.Dimensions
            };
            parameterSpecification.effectParameters.Add(parameter.Name, parameter);
        }
        return parameterSpecification;
    }

    /// <summary>
    /// Each Variable element becomes a register tagged with the given region; no parameters are
    /// added, so IsEmpty returns true for the result.
    /// </summary>
    internal static ParameterSpecification CreateEffectOutputParameterSpecification(XElement specification, string region)
    {
        var parameterSpecification = new ParameterSpecification();
        var registerElements = specification.Descendants("Variable");
        foreach (var parameterElement in registerElements)
        {
            var register = parameterElement.Attribute("Register").Value;
            var linkValue = parameterElement.Attribute("LinkValue").Value;

            var parameter = new RegisterDefinition()
            {
                Region = region,
                Name = register,
                Link = linkValue
            };
            parameterSpecification.registers.Add(parameter);
        }
        return parameterSpecification;
    }

    /// <summary>
    /// Searches sources in list order and the first match wins. Each failed TryGetEffectParameter
    /// resets the out value to null, so only a match followed by break leaves it set; no match
    /// throws InvalidOperationException.
    /// </summary>
    private static EffectParameter LocateLinkedParameter(IEnumerable<ParameterSpecification> inputSources, string link)
    {
        EffectParameter linkedParameter = null;
        foreach (var inputSource in inputSources)
        {
            if (inputSource.TryGetEffectParameter(link, out linkedParameter))
            {
                break;
            }
        }
        if (linkedParameter == null)
        {
            throw new InvalidOperationException("Linked parameter was not found: " + link);
        }
        return linkedParameter;
    }

    public IEnumerable<EffectParameter> GetParameters()
    {
        return effectParameters.Select(p => p.Value);
    }

    public bool TryGetEffectParameter(string parameterName, out EffectParameter parameter)
    {
        return effectParameters.TryGetValue(parameterName, out parameter);
    }

    public IEnumerable<RegisterDefinition> GetRegisterDefinitions()
    {
        return registers;
    }

    /// <summary>
    /// Looks only at parameters, so a specification holding only registers counts as empty.
    /// </summary>
    public bool IsEmpty()
    {
        return !effectParameters.Any();
    }

    private static Type ComputeType(string parameterType)
    {
        if (!SupportedTypes.TryGetValue(parameterType, out var type))
        {
            throw new InvalidOperationException("Unsupported type: " + parameterType);
        }
        return type;
    }

    private static readonly char[] paramSplit = new[] { '[', ']' };

    /// <summary>
    /// Every failed check calls GenerateAndThrowException, which always throws, so validation stops
    /// at the first failure in parameter order and dimension checks run only once the type matches.
    /// </summary>
    public void ValidateParameters(IReadOnlyDictionary<string, object> specifications)
    {
        ArgumentNullException.ThrowIfNull(specifications, nameof(specifications));

        // Check the number of specified parameters
        foreach (var localParameter in effectParameters.Values)
        {
            if (specifications.TryGetValue(localParameter.Name, out var specificationValue))
            {
                // We don't allow null as a valid value
                if (specificationValue == null)
                {
                    GenerateAndThrowException(specifications, "Invalid parameter(s).");
                }
                else
                {
                    var specificationValueType = specificationValue.GetType();
                    // Types must match exactly, so for example an int supplied for a Double
                    // parameter is rejected.
                    if (specificationValueType != localParameter.ValueType)
                    {
                        GenerateAndThrowException(specifications, "Invalid parameter(s).");
                    }

                    // Check the dimensions of the array or matrix
                    if (localParameter.Dimensions.Any())
                    {
                        var dataArray = specificationValue as System.Collections.IEnumerable;
                        if (dataArray == null)
                        {
                            GenerateAndThrowException(specifications, "Not an array/matrix.");
                        }

                        // A run-time generic type [] and [][] are the same. We can't statically (compile time)
                        // check if we have [][] or [], but have to do a run-time check on the element in the array.
                        var isMatrix = dataArray!.OfType<object>().FirstOrDefault() is System.Collections.IEnumerable;

                        // In either case, first check the first dimension of the collection
                        if (dataArray!.OfType<object>().Count() != localParameter.Dimensions[0])
                        {
                            GenerateAndThrowException(specifications, isMatrix ? "Invalid matrix size." : "Invalid array size.");
                        }
                        else if (isMatrix)
                        {
                            // if it is a matrix check the second dimension of the collection
                            foreach (System.Collections.IEnumerable dimension in dataArray.Cast<System.Collections.IEnumerable>())
                            {
                                if (dimension!.OfType<object>().Count() != localParameter.Dimensions[1])
                                {
                                    GenerateAndThrowException(specifications, "Invalid matrix size.");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GenerateAndThrowException(specifications, "Missing parameter(s).");
            }
        }

        // Check if the specifications contains parameters not specified in the local paramater specification
        var extraSpecifications = specifications.Where(s => !effectParameters.Values.Select(p => p.Name).Contains(s.Key)).Select(s => s.Key);
        if (extraSpecifications.Any())
        {
            GenerateAndThrowException(specifications, "Excess input/output.");
        }
    }

    /// <summary>
    /// Builds the message from the reason, then the expected parameters and actual values, each
    /// sorted by key and rendered one per line, and throws ArgumentException naming specifications.
    /// </summary>
    private void GenerateAndThrowException(IReadOnlyDictionary<string, object> specifications, string message)
    {
        var expected = effectParameters.Values.ToDictionary(p => p.Name, p => p.ToString()).OrderBy(p => p.Key);
        var actual = specifications.ToDictionary(s => s.Key, s => ConvertToTypeSizeString(s.Value)).OrderBy(s => s.Key);
        var exceptionMessage = $"{message}\r\nExpected:\r\n{ParameterSpecifications(expected)}\r\nActual:\r\n{ParameterSpecifications(actual)}";
        throw new ArgumentException(exceptionMessage, nameof(specifications));
    }

    private static string ParameterSpecifications(IEnumerable<KeyValuePair<string, string>> parameters)
    {
        var descriptions = new List<string>();
        foreach (var parameter in parameters)
        {
            descriptions.Add($"Key: '{parameter.Key}' {parameter.Value}");
        }
        return string.Join(Environment.NewLine, descriptions);
    }

    /// <summary>
    /// Null gives Type: 'null'. A non-string collection gives its type and count, or its row count
    /// and the first row's length when the first element is itself a collection; for example, two
    /// rows of three doubles give Type: 'Double[][]' Size: '[2,3]'. Any other value gives only its
    /// type name, such as Int32.
    /// </summary>
    private static string ConvertToTypeSizeString(object data)
    {
        var result = string.Empty;
        if (data == null)
        {
            result = "Type: 'null'";
        }
        else
        {
            if (data is System.Collections.IEnumerable array && data.GetType() != typeof(string))
            {
                if (array.OfType<object>().FirstOrDefault() is System.Collections.IEnumerable matrix)
                {
                    result = $"Type: '{data.GetType().Name}' Size: '[{array.OfType<object>().Count()},{matrix.OfType<object>().Count()}]'";
                }
                else
                {
                    result = $"Type: '{data.GetType().Name}' Size: '{array.OfType<object>().Count()}'";
                }
            }
            else
            {
                result = $"{(data != null ? data.GetType().Name : "Type: 'null'")}";
            }
        }
        return result;
    }
}
