/*
 * Picks the file name of the map pin badge image from the hearing aid's side, its connection state
 * and the app's current theme, so the same side and state give a different file in dark and light
 * mode.
 */
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids.Map;

public static class AssetNameSelector
{
    private const string LeftSideConnected = "icon_find_my_hearing_aids__map__localization__pin__left__success";
    private const string LeftSideDisconnected = "icon_find_my_hearing_aids__map__localization__pin__left__error";
    private const string RightSideConnected = "icon_find_my_hearing_aids__map__localization__pin__right__success";
    private const string RightSideDisconnected = "icon_find_my_hearing_aids__map__localization__pin__right__error";
    private const string FileExtension = ".png";
        
    public static string GetLocalisationBadgeName(Side side, HAOnMapConnectionState state)
    {
        // Any side other than Left or Right falls back to the right-side disconnected image.
        string baseName = side switch
        {
            Side.Left => state switch
            {
                HAOnMapConnectionState.Connected => LeftSideConnected,
                HAOnMapConnectionState.Disconnected => LeftSideDisconnected,
                _ => RightSideDisconnected
            },
            Side.Right => state switch
            {
                HAOnMapConnectionState.Connected => RightSideConnected,
                HAOnMapConnectionState.Disconnected => RightSideDisconnected,
                _ => RightSideDisconnected
            },
            _ => RightSideDisconnected
        };

        // The theme is read at call time, so a name fetched before a theme switch goes stale and
        // must be asked for again. With no current application the light variant is used.
        string theme = Application.Current?.RequestedTheme == AppTheme.Dark ? DarkAppThemeBindingExtension.GetDarkString(baseName) : DarkAppThemeBindingExtension.GetLightString(baseName);
        return $"{theme}{FileExtension}";
    }
}
