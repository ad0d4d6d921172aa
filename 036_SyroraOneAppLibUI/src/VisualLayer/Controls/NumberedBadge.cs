/*
 * Shows a badge for an order number by choosing one of the digit image assets, passing its name
 * through DarkThemeSupport.SetAppThemeImage. The constructor starts with the zero asset. Each
 * OrderNumber change maps the number to an asset id and sets the image again.
 */
using System.Diagnostics.CodeAnalysis;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class NumberedBadge : Badge
{
    private const string AssetNameFormat = "icon_digit_{0}";

    [BindableProperty(
        typeof(int),
        OnPropertyChanged = nameof(OnOrderNumberPropertyChanged))]
    public static readonly BindableProperty
        OrderNumberProperty;

    private static void OnOrderNumberPropertyChanged(BindableObject bindable, object oldValue,
        object newValue)
    {
        if (bindable is NumberedBadge numberedBadge && newValue is int newOrderNumber)
            numberedBadge.OnOrderNumberChanged(newOrderNumber);
    }

    public NumberedBadge()
    {
        SetAssetNameById("0");
    }

    private void SetAssetNameById(string assetId)
    {
        DarkThemeSupport.SetAppThemeImage(this, string.Format(AssetNameFormat, assetId));
    }

    private void OnOrderNumberChanged(int newOrderNumber)
    {
        // Numbers at or below zero use "0", 1 to 9 use their own digit, and anything larger uses
        // "9plus". For example, -3 gives icon_digit_0, 5 gives icon_digit_5 and 12 gives
        // icon_digit_9plus.
        var assetId =
            newOrderNumber switch
            {
                <= 0 => "0",
                < 10 => newOrderNumber.ToString(),
                _ => "9plus"
            };
        SetAssetNameById(assetId);
    }
}
