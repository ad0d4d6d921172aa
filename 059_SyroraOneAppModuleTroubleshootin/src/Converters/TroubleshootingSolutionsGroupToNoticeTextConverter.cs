/*
 * One-way Community Toolkit converter that turns a troubleshooting solutions group into the notice
 * text shown for it. Only the four TV and program groups carry a notice; every other group, and
 * null, map to an empty string.
 */
using System.Globalization;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Converters;

public class TroubleshootingSolutionsGroupToNoticeTextConverter : CommunityToolkit.Maui.Converters.ICommunityToolkitValueConverter, IMarkupExtension
{
    /// <summary>
    /// Groups such as GeneralConnectivityIssues fall to the discard arm and return string.Empty.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => (TroubleshootingSolutionsGroup?)value switch
        {
            TroubleshootingSolutionsGroup.PhoneInterruptsTV => Strings.Troubleshooting_Notice_PhoneInterruptTv,
            TroubleshootingSolutionsGroup.TvSoundsOffOn => Strings.Troubleshooting_Notice_TvSoundsOffOn,
            TroubleshootingSolutionsGroup.AppSwitchingPrograms => Strings.Troubleshooting_Notice_AppSwitchingPrograms,
            TroubleshootingSolutionsGroup.TvSoundTooLoud => Strings.Troubleshooting_Notice_TvSoundTooLoud,
            _ => string.Empty
        };

    public object ProvideValue(IServiceProvider serviceProvider)
        => this;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException("One way converter");

    /// <summary>
    /// Matches the empty fallback of Convert.
    /// </summary>
    public object DefaultConvertReturnValue => string.Empty;
    public object DefaultConvertBackReturnValue => throw new NotSupportedException("One way converter");
    /// <summary>
    /// Declares the enum source type and string target type that the toolkit converter interface
    /// expects.
    /// </summary>
    public Type FromType => typeof(TroubleshootingSolutionsGroup);
    public Type ToType => typeof(string);
}
