/*
 * Builds a VariableConverter node from a convInfo element by scanning every nested converter
 * element. A converter with a primValue attribute becomes one ValueMapItem that maps a raw value
 * to a converted value and an enum text. Any other converter becomes a pair of ValueFunction
 * entries holding conv2prim and prim2conv expression text, either one unbounded pair or one
 * bounded pair per converterRange element. A converter with neither a primValue, nor both
 * expressions, nor any range adds nothing.
 */
using System.Xml.Linq;
using Syrora.MpHal.MetaxRuntimeModel.Converter;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class ConvInfosDefinitionParser : DefinitionParser
{
    protected override string ElementName => "convInfo";

    protected override string EnumerableElementName => "convInfos";

    protected override Node ParseSpecific(XElement convInfoElement, Node? parent)
    {
        var converterInfo = new VariableConverter()
        {
            Name = convInfoElement.ExtractStringFromAttribute("name", true)
        };

        // Descendants, not Elements, so converter elements nested at any depth under convInfo are
        // included.
        foreach (var converterElement in convInfoElement.Descendants("converter"))
        {
            double? primValue = null;
            if (converterElement.TryExtractDoubleFromAttribute("primValue", out var tmpValue))
            {
                primValue = tmpValue;
            }

            double? convValue = null;
            if (converterElement.TryExtractDoubleFromAttribute("convValue", out tmpValue))
            {
                convValue = tmpValue;
            }

            var enumValue = converterElement.ExtractStringFromAttribute("enumValue", false);

            if (primValue.HasValue)
            {
                // A missing convValue falls back to primValue, so convValue.Value below always has
                // a value.
                convValue ??= primValue;

                if (string.IsNullOrWhiteSpace(enumValue))
                {
                    // For example, primValue="3" with no other attributes gives PrimValue 3,
                    // ConvValue 3 and EnumValue "3", formatted with the invariant culture so the
                    // text does not depend on the machine's locale.
                    enumValue = primValue.Value.ToString(InvariantCulture);
                }

                converterInfo.AddConverter(new ValueMapItem
                {
                    PrimValue = primValue.Value,
                    ConvValue = convValue.Value,
                    EnumValue = enumValue
                });
            }
            else
            {
                var prim2Conv = converterElement.ExtractStringFromAttribute("prim2conv", false) ?? string.Empty;
                var conv2Prim = converterElement.ExtractStringFromAttribute("conv2prim", false) ?? string.Empty;

                // Both expressions must be non-blank to count; a single expression alone only
                // matters when ranges are present.
                bool converterExpressionsPresent = (!string.IsNullOrWhiteSpace(prim2Conv) && !string.IsNullOrWhiteSpace(conv2Prim));

                bool converterRangePresent = converterElement.Descendants("converterRange").Any();

                if (converterExpressionsPresent || converterRangePresent)
                {
                    // Means Converter as function
                    if (!converterRangePresent)
                    {
                        var convFun = new ValueFunction
                        {
                            ValueFunctionType = ValueFunctionType.ConvToPrim,
                            Expression = conv2Prim
                        };
                        converterInfo.AddConverter(convFun);

                        var primFun = new ValueFunction
                        {
                            ValueFunctionType = ValueFunctionType.PrimToConv,
                            Expression = prim2Conv
                        };

                        converterInfo.AddConverter(primFun);
                    }

                    // Each range adds its own pair, so two ranges give four functions. If the
                    // expression attributes were absent, these functions carry empty expression
                    // text.
                    foreach (var converterRange in converterElement.Descendants("converterRange"))
                    {
                        var convFun = CreateValueFunction(ValueFunctionType.ConvToPrim, conv2Prim, converterRange, "convMax", "convMin");
                        converterInfo.AddConverter(convFun);

                        var primFun = CreateValueFunction(ValueFunctionType.PrimToConv, prim2Conv, converterRange, "primMax", "primMin");
                        converterInfo.AddConverter(primFun);
                    }
                }
            }
        }

        return converterInfo;
    }

    /// <summary>
    /// Copies only the bounds that parse as doubles. For example, a range with convMax="10" but no
    /// convMin sets only MaxValue on the conv-to-prim function.
    /// </summary>
    private static ValueFunction CreateValueFunction(ValueFunctionType functionType, string expression, XElement rangeElement, string maxAttributeName, string minAttributeName)
    {
        var convFun = new ValueFunction
        {
            Expression = expression,
            ValueFunctionType = functionType
        };

        if (rangeElement.TryExtractDoubleFromAttribute(maxAttributeName, out var maxValue))
        {
            convFun.Range.MaxValue = maxValue;
        }

        if (rangeElement.TryExtractDoubleFromAttribute(minAttributeName, out var minValue))
        {
            convFun.Range.MinValue = minValue;
        }

        return convFun;
    }

    /// <summary>
    /// Left empty, so a convInfo node gets no child nodes through Parse.
    /// </summary>
    protected override void ParseAndAddAllChildElements(XElement element, Node? elementNode)
    {
    }
}
