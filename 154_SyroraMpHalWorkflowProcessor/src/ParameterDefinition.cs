/*
 * Describes one declared parameter, set once in the constructor: its name, CLR type, position,
 * dimension sizes and optional allowed string values. ToString renders the type and size for the
 * expected-versus-actual messages built by ParameterSpecification.
 */
using CHIP = Syrora.MpHal.ChipService.ChipCommands;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Syrora.MpHal.WorkflowProcessor;

[ExcludeFromCodeCoverage]
public class ParameterDefinition
{
    public int Index { get; }
    public IReadOnlyDictionary<int, int> Dimensions { get; }
    public string Name { get; }
    public Type ParameterType { get; }
    public IEnumerable<string> AllowedValues { get; }
    public ParameterDefinition(string name, Type type, IReadOnlyDictionary<int, int> dimensions, int index, IList<string> allowedValues)
    {
        Index = index;
        Name = name;
        ParameterType = type;
        Dimensions = dimensions;
        AllowedValues = allowedValues;
    }

    /// <summary>
    /// Gets a human-readable string of the parameter.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public override string ToString()
    {
        string size = string.Empty;

        // Dimensions are read by key 0 and key 1. For example, {0:4} on Int32 gives "Type: 'Int32
        // Size: '4''", and {0:2,1:3} on Double gives "Type: 'Double Size: '[2,3]''". An empty map
        // gives only the type name.
        if (Dimensions.Any())
        {
            if (Dimensions.Count == 1)
            {
                size = " Size: '" + Dimensions[0] + "'";
            }
            else
            {
                size = " Size: '[" + Dimensions[0] + "," + Dimensions[1] + "]'";
            }
        }

        return string.Format(CultureInfo.InvariantCulture, "Type: '{0}{1}'", ParameterType.Name, size);
    }
}
