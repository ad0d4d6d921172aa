using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// The look of the alert bar for one kind of alert: stroke and background colours per theme, read
/// from the app's colour resources by key. The kind of right-hand content is the state's type.
/// </summary>
public abstract record AlertBarVisualState(string StrokeColorKey, string BackgroundColorKey)
{
    public Color LightStrokeColor => GetColor(StrokeColorKey + "_Light_Color");
    public Color DarkStrokeColor => GetColor(StrokeColorKey + "_Dark_Color");
    public Color LightBackgroundColor => GetColor(BackgroundColorKey + "_Light_Color");
    public Color DarkBackgroundColor => GetColor(BackgroundColorKey + "_Dark_Color");

    private static Color GetColor(string resourceKey) => Application.Current!.GetResource<Color>(resourceKey);
}

/// <summary>An icon on the right; IconSourceId is the image resource key.</summary>
public sealed record IconAlertBarVisualState(string StrokeColorKey, string BackgroundColorKey, string IconSourceId)
    : AlertBarVisualState(StrokeColorKey, BackgroundColorKey);

/// <summary>A running spinner on the right.</summary>
public sealed record LoadingAlertBarVisualState(string StrokeColorKey, string BackgroundColorKey)
    : AlertBarVisualState(StrokeColorKey, BackgroundColorKey);

/// <summary>A toggle on the right.</summary>
public sealed record ToggleAlertBarVisualState(string StrokeColorKey, string BackgroundColorKey)
    : AlertBarVisualState(StrokeColorKey, BackgroundColorKey);

/// <summary>No right-hand content; the message takes the full width.</summary>
public sealed record NoIconAlertBarVisualState(string StrokeColorKey, string BackgroundColorKey)
    : AlertBarVisualState(StrokeColorKey, BackgroundColorKey);

/// <summary>The alert bar looks the alert descriptions use (colour keys of the brand theme).</summary>
public static class AlertBarVisualStatesDefinitions
{
    public static readonly AlertBarVisualState DangerChevron = new IconAlertBarVisualState("Error_03", "Error_05", "icon_arrow_right_SVG");
    public static readonly AlertBarVisualState DangerToggle = new ToggleAlertBarVisualState("Error_03", "Error_05");
    public static readonly AlertBarVisualState DangerNoIcon = new NoIconAlertBarVisualState("Error_03", "Error_05");
    public static readonly AlertBarVisualState WarningChevron = new IconAlertBarVisualState("Warning_03", "Warning_05", "icon_arrow_right_SVG");
    public static readonly AlertBarVisualState WarningProgress = new LoadingAlertBarVisualState("Warning_03", "Warning_05");
    public static readonly AlertBarVisualState InfoBattery = new IconAlertBarVisualState("Neutral_03", "Neutral_05", "icon_battery_not_connected_SVG");
    public static readonly AlertBarVisualState Success = new NoIconAlertBarVisualState("Success_03", "Success_05");
}
