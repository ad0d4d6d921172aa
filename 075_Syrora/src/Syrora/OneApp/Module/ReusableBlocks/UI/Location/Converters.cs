/*
 * Two one-way XAML value converters for the location permission screens: one yields true only for
 * the FindMyHearingAids request source, the other picks one of three settable texts by permission
 * variant. ConvertBack throws in both.
 */
using System;
using System.Globalization;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.ReusableBlocks.Core.Location.AndroidFlow;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Location;

/// <summary>
/// Implementing IMarkupExtension lets XAML use this converter inline, and ProvideValue hands back
/// this same instance.
/// </summary>
public class LocationSkipButtonVisibleConverter : IValueConverter, IMarkupExtension
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // A null, a non-enum value or any other source gives false.
    if (value is LocationRequestSource requestSource && requestSource == LocationRequestSource.FindMyHearingAids)
      return true;
    return false;
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
    throw new NotSupportedException("One way converter");

  public object ProvideValue(IServiceProvider serviceProvider)
  {
    return this;
  }
}

public class PermissionVariantToTextAndroidConverter : IValueConverter
{
  public string BasicPermissionText { get; set; }

  public string WhileInUsePermissionText { get; set; }

  public string PrecisePermissionText { get; set; }

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    // An unmatched value, null included, maps to null here.
    string result = value switch
    {
      LocationPermissionViewModel.PermissionVariant.Basic => BasicPermissionText, 
      LocationPermissionViewModel.PermissionVariant.WhileInUse => WhileInUsePermissionText, 
      LocationPermissionViewModel.PermissionVariant.Precise => PrecisePermissionText, 
      _ => null, 
    };
    // This also turns an unset text property into an empty string.
    return (result != null) ? result : string.Empty;
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
    throw new NotSupportedException("One Way Converter");
}
