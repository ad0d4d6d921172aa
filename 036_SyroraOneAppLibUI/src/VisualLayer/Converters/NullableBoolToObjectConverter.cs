using System.Globalization;
using CommunityToolkit.Maui.Converters;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

/// <summary>
/// A nullable bool to one of three values: TrueObject, FalseObject, or NullObject for null.
/// </summary>
public sealed class NullableBoolToObjectConverter<TObject> : BaseConverterOneWay<bool?, TObject?>
{
    public TObject? TrueObject { get; set; }
    public TObject? FalseObject { get; set; }
    public TObject? NullObject { get; set; }
    public override TObject? DefaultConvertReturnValue { get; set; }

    public override TObject? ConvertFrom(bool? value, CultureInfo? culture) => value switch
    {
        true => TrueObject,
        false => FalseObject,
        null => NullObject
    };
}
