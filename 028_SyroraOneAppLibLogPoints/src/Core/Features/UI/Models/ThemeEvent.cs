/*
 * Builds a theme analytics event that pairs the theme used in the app with the device theme and
 * the reason the event was raised. The base event receives the fixed theme event name and the
 * anonymous consent. The three enum values are then stored in get-only properties.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.UI.Models;

[GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
        Purpose = "App performance monitoring",
        ValidFrom = "24H1")]
internal sealed class ThemeEvent : AnonymousDataEvent
{
    public ThemeEvent(IAnonymousConsentDefinition consentDefinition, AppThemeType appThemeType, OsThemeType osThemeType, ThemeEventTriggerSource themeEventTriggeredBy) : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.Theme, consentDefinition)
    {
        // The property names differ from the parameter names: the app theme is reported as
        // AppThemeName and the device theme as OSThemeName. Both hold enum values, not strings.
        AppThemeName = appThemeType;
        OSThemeName = osThemeType;
        EventTriggeredBy = themeEventTriggeredBy;
    }

    /// <summary>
    /// Overrides the base event version with 2.0.0.0. Each read creates a new but equal Version, so
    /// comparisons must use value equality, not reference equality.
    /// </summary>
    public override Version EventVersion => new(2, 0, 0, 0);

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
        Purpose = "Dark - Dark theme currently used in the app\nLight - light theme currently used in the app\nDefault - default setting when OneApp does not support Dark Theme for specific brand",
        ValidFrom = "24H1")]
    public AppThemeType AppThemeName { get; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
        Purpose = "Dark - Dark theme currently used on device\nLight - light theme currently used on device\nUnknown - setting when reading of theme on device is not available",
        ValidFrom = "24H1")]
    public OsThemeType OSThemeName { get; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
        Purpose = @"Describes when event occurs",
        ValidFrom = "24H1",
        Comment = @"{ ""AppStart"" | ""ThemeChanged"" }")]
    public ThemeEventTriggerSource EventTriggeredBy { get; }
}
