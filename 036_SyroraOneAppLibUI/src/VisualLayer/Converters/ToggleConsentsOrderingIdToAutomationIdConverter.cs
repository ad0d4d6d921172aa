/*
 * Maps the Guid that orders a toggle consent to the automation id string of that consent's switch,
 * for use in XAML bindings. A fixed dictionary holds the pairs, and Convert looks up the bound
 * value in it. The class also acts as a markup extension, so XAML can create it inline instead of
 * declaring it as a resource.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Syrora.OneApp.Lib.UI.Automation;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

public sealed class ToggleConsentsOrderingIdToAutomationIdConverter : IValueConverter, IMarkupExtension
{
    /// <summary>
    /// The collection initializer calls Add for each pair, which throws ArgumentException if two
    /// ordering ids share a value, so every key must be distinct. Any ordering id missing from this
    /// map produces an empty automation id.
    /// </summary>
    private readonly Dictionary<Guid, string> _mapping = new()
    {
        {ToggleConsentsOrderingIds.AnonymousDataConsentOrderId, AutomationId.AuthenticationMyProfilePageAnonymousUsageDataToggleConsent},
        {ToggleConsentsOrderingIds.WfuConsentOrderId, AutomationId.AuthenticationMyProfilePageHearingAidUpdatesToggleConsent},
        {ToggleConsentsOrderingIds.RemoteFittingConsentOrderId, AutomationId.AuthenticationMyProfileSignedInPageRemoteFittingToggleConsent},
        {ToggleConsentsOrderingIds.NewsNotificationsConsentOrderId, AutomationId.AuthenticationMyProfilePageImportantNewsToggleConsent},
        {ToggleConsentsOrderingIds.FiftyPercentBatteryNotificationConsentOrderId, AutomationId.HearingAidsBatteryNotificationSettingsViewFiftyPercentBatteryNotificationToggleConsent},
        {ToggleConsentsOrderingIds.ThirtyPercentBatteryNotificationConsentOrderId, AutomationId.HearingAidsBatteryNotificationSettingsViewThirtyPercentBatteryNotificationToggleConsent},
        {ToggleConsentsOrderingIds.TwentyPercentBatteryNotificationConsentOrderId, AutomationId.HearingAidsBatteryNotificationSettingsViewTwentyPercentBatteryNotificationToggleConsent},
        {ToggleConsentsOrderingIds.TenPercentBatteryNotificationConsentOrderId, AutomationId.HearingAidsBatteryNotificationSettingsViewTenPercentBatteryNotificationToggleConsent},
        {ToggleConsentsOrderingIds.LowBatteryNotificationConsentOrderId, AutomationId.HearingAidsBatteryNotificationSettingsViewLowBatteryNotificationToggleConsent},
        {ToggleConsentsOrderingIds.HIVolumePersistencyConsentOrderId, AutomationId.HearingAidsHearingAidsSettingsViewVolumePersistencyToggleConsent},
        {ToggleConsentsOrderingIds.HfConnectionReminderConsentOrderId, AutomationId.AboutTheAppNotificationManagementViewDataCollectionReminderToggleConsent},
        {ToggleConsentsOrderingIds.HfGoalAchievedConsentOrderId, AutomationId.AboutTheAppNotificationManagementViewGoalAchievedToggleConsent},
        {ToggleConsentsOrderingIds.HfProgressSummaryConsentOrderId, AutomationId.AboutTheAppNotificationManagementViewProgressSummaryToggleConsent},
        {ToggleConsentsOrderingIds.DoubleTapConsentOrderId, AutomationId.HearingAidsHearingAidsSettingsViewDoubleTapToggleConsent},
        {ToggleConsentsOrderingIds.KeepAliveConsentOrderId, AutomationId.HearingAidsHearingAidsSettingsViewKeepAliveToggleConsent}
    };

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a boxed Guid that is present in the map matches. A null, a string or any other type
        // falls through. For example, WfuConsentOrderId yields the hearing aid updates toggle id.
        if (value is Guid guid && _mapping.TryGetValue(guid, out var automationId))
            return automationId;

        // Returning an empty string rather than null keeps the result a string for unknown or
        // unmapped consents.
        return string.Empty;
    }
    
    /// <summary>
    /// The converter is one-way only, so any binding that writes back through it throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Returning the instance lets XAML use the converter as an inline markup extension; each such
    /// use builds its own instance and its own dictionary.
    /// </summary>
    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
