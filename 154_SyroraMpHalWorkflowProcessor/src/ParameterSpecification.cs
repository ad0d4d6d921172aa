/*
 * Describes the ordered input or output parameters of an action and checks a name-to-value
 * dictionary against them. The constructor builds one ParameterDefinition per XML element,
 * resolving its type through the variables collection and numbering the definitions from zero.
 * Validate first checks each definition's value for presence, exact type and size. It then rejects
 * keys with no definition and finally checks non-empty strings against allowed values. Every
 * failure is an ArgumentException; most carry the expected-versus-actual listing from
 * GenerateAndThrowException.
 */
using Syrora.MpHal.MetaxRuntimeModel;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Syrora.MpHal.WorkflowProcessor;

public class ParameterSpecification
{
    public IEnumerable<ParameterDefinition> ParameterDefinitions { get; }
    /// <summary>
    /// True when no definitions exist; Validate then accepts only an empty dictionary.
    /// </summary>
    public bool IsEmpty => !ParameterDefinitions.Any();
    public Directions Direction { get; }

    /// <exception cref="ArgumentException">Thrown if the following declaration<para>.Type</para> and<para>.Size</para> are not the same as the <paramref name="specifications"/>. </exception>
    /// <exception cref="ArgumentException">Thrown if the <paramref name="specifications"/> contains a parameter that is not declared. </exception>
    /// <exception cref="ArgumentException">Thrown if the <paramref name="specifications"/> has a parameter with an invalid value. </exception>
    [ExcludeFromCodeCoverage]
    public void Validate(IReadOnlyDictionary<string, object> specifications)
    {
        ArgumentNullException.ThrowIfNull(specifications, nameof(specifications));
        foreach (var pd in ParameterDefinitions)
        {
            // A missing input is allowed; a missing output is rejected by the else branch below.
            if (specifications.TryGetValue(pd.Name, out var value))
            {
                if (value == null)
                {
                    GenerateAndThrowException(specifications, Direction == Directions.In ? "Invalid input." : "Invalid output.");
                }
                else
                {
                    var type = value.GetType();

                    // The type must match exactly, so a boxed Int32 against an Int64 definition
                    // fails, as does a derived type.
                    if (type != pd.ParameterType)
                    {
                        GenerateAndThrowException(specifications, Direction == Directions.In ? "Invalid input." : "Invalid output.");
                    }

                    if (pd.Dimensions.Any())
                    {
                        if (value is not IEnumerable item)
                        {
                            GenerateAndThrowException(specifications, "Not an array/matrix.");
                            return;
                        } 

                        // The first element decides whether the value counts as a matrix. For
                        // example, three rows of two items each against {0:3,1:2} passes, while a
                        // row of length 1 fails with "Invalid matrix size."
                        var firstItem = item.OfType<object>().FirstOrDefault();
                        var size = item.OfType<object>().Count();

                        var multiDimensional = firstItem is IEnumerable;

                        if (size != pd.Dimensions[0])
                        {
                            GenerateAndThrowException(specifications, multiDimensional ? "Invalid matrix size." : "Invalid array size.");
                        } 
                        else if (multiDimensional)
                        {
                            foreach (var subItem in item.Cast<IEnumerable>())
                            {
                                if (subItem.OfType<object>().Count() != pd.Dimensions[1])
                                {
                                    GenerateAndThrowException(specifications, "Invalid matrix size.");
                                }
                            }
                        }
                    }
                }
            }
            else if (Direction == Directions.Out)
            {
                GenerateAndThrowException(specifications, "Missing output.");
            }
        }

        // Keys are compared with the default ordinal, case-sensitive string equality against
        // definition names. This runs only after every definition has passed.
        var excessKeys = specifications.Where(s => !ParameterDefinitions.Select(p => p.Name).Contains(s.Key)).Select(s => s.Key);
        if (excessKeys.Any())
        {
            GenerateAndThrowException(specifications, "Excess input/output.");
        }

        foreach (var parameter in specifications)
        {
            // Only non-empty strings are checked. With allowed values "Low" and "High", the value
            // "high" passes and "Mid" throws, with the allowed list in the message.
            if (parameter.Value is string data && !string.IsNullOrEmpty(data))
            {
                // Single throws if two definitions differ only in case. A null or empty
                // AllowedValues accepts any string.
                var allowedValues = ParameterDefinitions.Single(pd => pd.Name.Equals(parameter.Key, StringComparison.OrdinalIgnoreCase)).AllowedValues;
                if (allowedValues != null && allowedValues.Any() && !allowedValues.Any(av => av.Equals(data, StringComparison.OrdinalIgnoreCase)))
                {
                    var message = string.Format(CultureInfo.InvariantCulture, "Invalid data on parameter:'{0}'.\r\nAllowed values:\r\n {1}\r\n Actual: '{2}'.", parameter.Key, string.Join(",\r\n ", allowedValues), data);
                    throw new ArgumentException(message, nameof(specifications));
                }
            }
        }
    }

    /// <summary>
    /// Always throws; expected definitions and actual values are each listed sorted by key.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void GenerateAndThrowException(IReadOnlyDictionary<string, object> specifications, string message)
    {
        var expectedActions = ParameterDefinitions.ToDictionary(p => p.Name, p => p.ToString()).OrderBy(p => p.Key);
        var actualActions = specifications.ToDictionary(s => s.Key, s => ConvertToTypeSizeString(s.Value)).OrderBy(s => s.Key);

        var messageToShow = string.Format(CultureInfo.InvariantCulture, "{0}\r\nExpected:\r\n{1}\r\nActual:\r\n{2}", message, ParameterSpecifications(expectedActions), ParameterSpecifications(actualActions));

        throw new ArgumentException(messageToShow, nameof(specifications));
    }

    /// <summary>
    /// For example, int[4] gives "Type: 'Int32[]' Size: '4'" and "abc" gives "String", since
    /// strings skip the enumerable branch. A matrix size uses only the first row's count.
    /// </summary>
    private static string ConvertToTypeSizeString(object data)
    {
        if (data == null)
        {
            return "Type: 'null'";
        }

        if (data is IEnumerable item && data.GetType() != typeof(string))
        {
            var firstItem = item.OfType<object>().FirstOrDefault();

            if (firstItem is IEnumerable myItem)
            {
                return "Type: '" + data.GetType().Name + "' Size: '[" + item.OfType<object>().Count() + "," + myItem.OfType<object>().Count() + "]'";
            }
            return "Type: '" + data.GetType().Name + "' Size: '" + item.OfType<object>().Count() + "'";
        }

        return data.GetType().Name;
    }

    private static string ParameterSpecifications(IEnumerable<KeyValuePair<string, string>> parameters)
    {
        var formattedItems = new List<string>();
        foreach (var kvp in parameters)
        {
            formattedItems.Add(string.Format(CultureInfo.InvariantCulture, "Key: '{0}' {1}", kvp.Key, kvp.Value));
        }

        return string.Join(Environment.NewLine, formattedItems);
    }

    /// <summary>
    /// Name matching is case-sensitive; returns null if absent and throws if the name occurs more
    /// than once.
    /// </summary>
    public ParameterDefinition GetParameter(string name)
    {
        return ParameterDefinitions.SingleOrDefault(pd => pd.Name.Equals(name));
    }

    /// <summary>
    /// Indexes follow element order starting at 0. An element without Restrictions gets null
    /// AllowedValues, which Validate treats as unrestricted.
    /// </summary>
    public ParameterSpecification(IEnumerable<Xml.ParameterXml> parameterElements, VariablesCollection variablesCollection, Directions direction)
    {
        ArgumentNullException.ThrowIfNull(parameterElements, nameof(parameterElements));
        var definitions = new List<ParameterDefinition>();

        var index = 0;
        foreach (var pe in parameterElements)
        {
            definitions.Add(new ParameterDefinition(pe.Name, variablesCollection[pe.XmlType], pe.Dimensions, index++, pe.Restrictions?.Select(r => r.Value).ToList()));
        }

        ParameterDefinitions = definitions;
        Direction = direction;
    }
}
