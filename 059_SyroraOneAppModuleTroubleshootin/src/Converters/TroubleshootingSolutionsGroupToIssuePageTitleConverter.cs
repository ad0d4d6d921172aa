/*
 * One-way XAML converter that maps a troubleshooting solutions group to the localized title of its
 * issue page, and can be used as its own markup extension. Each listed group picks one string
 * resource. Groups without a dedicated title get an empty string instead of an exception.
 */
using System.Globalization;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Converters;

public sealed class TroubleshootingSolutionsGroupToIssuePageTitleConverter : IValueConverter, IMarkupExtension
{
    /// <summary>
    /// The two general groups, the debugging one with all solutions and the streaming-only one,
    /// share the generic page title; null or any unlisted group gives string.Empty.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => (TroubleshootingSolutionsGroup?)value switch
        {
            TroubleshootingSolutionsGroup.GeneralConnectivityIssues => Strings.Troubleshooting_GeneralConnectivityIssues,
            TroubleshootingSolutionsGroup.RepeatingStreamingBreaks => Strings.Troubleshooting_RepeatingStreamingBreaks,
            TroubleshootingSolutionsGroup.OneHearingAidDisconnectedFromTheApp => Strings.Troubleshooting_1HearingAidDisconnectedFromTheApp,
            TroubleshootingSolutionsGroup.OneHearingAidNotStreaming => Strings.Troubleshooting_1HearingAidNotStreaming,
            TroubleshootingSolutionsGroup.GeneralIncludeAllSolutionsForDebugging => Strings.Troubleshooting_PageTitle,
            TroubleshootingSolutionsGroup.GeneralStreamingIssuesOnly => Strings.Troubleshooting_PageTitle,
            TroubleshootingSolutionsGroup.PhoneInterruptsTV => Strings.Troubleshooting_PhoneInterruptTv,
            TroubleshootingSolutionsGroup.TvSoundsOffOn => Strings.Troubleshooting_TvSoundsOffOn,
            TroubleshootingSolutionsGroup.AppSwitchingPrograms => Strings.Troubleshooting_JumpingPrograms,
            TroubleshootingSolutionsGroup.TvSoundTooLoud => Strings.Troubleshooting_TvTooLoud,
            _ => string.Empty
        };

    /// <summary>
    /// Returning this lets XAML create the converter inline instead of through a resource.
    /// </summary>
    public object ProvideValue(IServiceProvider serviceProvider)
        => this;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException("One way converter");
}
