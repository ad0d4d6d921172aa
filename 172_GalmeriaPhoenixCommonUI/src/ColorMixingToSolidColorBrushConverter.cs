/*
 * Blends MixColor into BaseColor by a percentage and returns the result as a SolidColorBrush; the
 * bound value itself is never read. The three settings are dependency properties, so they can be
 * bound in XAML, and Convert reads them afresh on each call. A missing BaseColor or MixAmount, or
 * an amount outside 0 to 100, makes Convert return UnsetValue.
 */
#region

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

#endregion

namespace Galmeria.Phoenix.CommonUI;

public class ColorMixingToSolidColorBrushConverter : DependencyObject,
                                                      IValueConverter
{
    public static readonly DependencyProperty BaseColorProperty =
        DependencyProperty.Register(
            "BaseColor",
            typeof(Color),
            typeof(ColorMixingToSolidColorBrushConverter));

    public static readonly DependencyProperty MixColorProperty =
        DependencyProperty.Register(
            "MixColor",
            typeof(Color),
            typeof(ColorMixingToSolidColorBrushConverter));

    public static readonly DependencyProperty MixAmountProperty =
        DependencyProperty.Register(
            "MixAmount",
            typeof(int),
            typeof(ColorMixingToSolidColorBrushConverter));

    public Color BaseColor
    {
        get { return (Color)GetValue(BaseColorProperty); }
        set { SetValue(BaseColorProperty, value); }
    }

    public Color MixColor
    {
        get { return (Color)GetValue(MixColorProperty); }
        set { SetValue(MixColorProperty, value); }
    }

    public int MixAmount
    {
        get { return (int)GetValue(MixAmountProperty); }
        set { SetValue(MixAmountProperty, value); }
    }

    #region

    public object? Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // ReadLocalValue sees only values set on this object, directly or through a binding, so a
        // property left at its registered default counts as missing.
        if (ReadLocalValue(BaseColorProperty) == DependencyProperty.UnsetValue)
        {
            return DependencyProperty.UnsetValue;
        }

        if (ReadLocalValue(MixAmountProperty) == DependencyProperty.UnsetValue)
        {
            return DependencyProperty.UnsetValue;
        }

        if (ReadLocalValue(MixAmountProperty) == DependencyProperty.UnsetValue)
        {
            return DependencyProperty.UnsetValue;
        }

        // MixAmount is a percentage from 0 to 100 inclusive; anything else gives UnsetValue.
        if ((MixAmount < 0) || (MixAmount > 100))
        {
            return DependencyProperty.UnsetValue;
        }

        // Example: MixAmount 25 gives 0.25, so a base red of 200 and a mix red of 100 give 0.75 *
        // 200 + 0.25 * 100 = 175.
        var percentage = MixAmount / 100.0;
        // Alpha comes from BaseColor alone; MixColor's alpha is ignored.
        var newA = BaseColor.A;
        // Each channel is a weighted average of two bytes whose weights sum to 1, so the result
        // stays within 0 to 255 and ToByte cannot overflow. Math.Round rounds halves to even, so
        // 126.5 becomes 126.
        var newR = System.Convert.ToByte(
            Math.Round(((1 - percentage) * BaseColor.R) +
                       (percentage * MixColor.R)));
        var newG = System.Convert.ToByte(
            Math.Round(((1 - percentage) * BaseColor.G) +
                       (percentage * MixColor.G)));
        var newB = System.Convert.ToByte(
            Math.Round(((1 - percentage) * BaseColor.B) +
                       (percentage * MixColor.B)));

        return new SolidColorBrush(Color.FromArgb(newA, newR, newG, newB));
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) { throw new NotImplementedException(); }

    #endregion
}
