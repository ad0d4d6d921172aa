/*
 * Negates a nullable boolean for one-way bindings: true gives false and false gives true, while
 * null falls back to DefaultConvertReturnValue, which is false unless it is set.
 */
using System;
using System.Globalization;
using CommunityToolkit.Maui.Converters;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

public sealed class InvertedNullableBoolConverter : BaseConverter<bool?, bool>
{
    public override bool DefaultConvertReturnValue {get;set;}
    public override bool? DefaultConvertBackReturnValue { get; set; }

    public override bool ConvertFrom(bool? value, CultureInfo culture)
    {
        bool? invertedValue = value is not null ? !value : null;

        return invertedValue ?? DefaultConvertReturnValue;
    }
    public override bool? ConvertBackTo(bool value, CultureInfo culture) => throw new NotSupportedException();
}
