/*
 * Shows a localized alert that explains why a permission is needed and offers to open the device
 * settings. Dialog texts are built once in the constructor from localization keys and stored by
 * permission type, so the strings are resolved at construction and not refreshed afterwards.
 * ShowSettingsDialog looks up the type, awaits the popup, and opens the app or default settings
 * page only when the accept button is chosen.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.MobileDevice.Contracts.MauiPopups;
using Syrora.OneApp.Lib.MobileDevice.Shared.Permissions.CustomPermissions;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Permissions;

public sealed class SettingsDialogService : ISettingsDialogService
{
    private readonly ILocalizer _localizer;
    private readonly IDeviceSettingsLauncher _deviceSettingsLauncher;
    private readonly IMauiPopupsService _mauiPopupsService;
    private readonly IDictionary<Type, DialogContent> _dialogContents;

    public SettingsDialogService(
        ILocalizer localizer,
        IDeviceSettingsLauncher deviceSettingsLauncher,
        IMauiPopupsService mauiPopupsService
    )
    {
        _localizer = localizer;
        _deviceSettingsLauncher = deviceSettingsLauncher;
        _mauiPopupsService = mauiPopupsService;
        _dialogContents =
            CreateDialogContents();
    }

    public async Task ShowSettingsDialog<T>()
        where T : BasePlatformPermission, new()
    {
        // Permission types with no entry in the table show nothing and return silently.
        if (!_dialogContents.TryGetValue(typeof(T), out var content))
        {
            return;
        }

        var result = await _mauiPopupsService.DisplayAlertAsync(
            content.Title,
            content.Message,
            content.AcceptText,
            content.CancelText
        );

        // DisplayAlertAsync returns true for the accept button, whose text comes from the
        // Common_GoToSettings key.
        if (result) _deviceSettingsLauncher.OpenAppOrDefaultPage();
    }

    /// <summary>
    /// The three Android location variants share one title key and differ only in their message,
    /// which is why each needs its own permission type.
    /// </summary>
    private IDictionary<Type, DialogContent> CreateDialogContents() => new Dictionary<Type, DialogContent>
    {
        {
            typeof(Camera),
            new(_localizer, "Permissions_CameraDialog_Header", "Permission_CameraDialog_DescriptionSettings")
        },
        {
            typeof(Microphone),
            new(_localizer, "Permissions_MicrophoneDialog_Header", "Permissions_MicrophoneDialog_DescriptionSettings")
        },
        {
            typeof(LocationAlwaysPermission),
            new(_localizer, "ReusableBlocks_LocationPermissionAlways_PopupTitle", "ReusableBlocks_LocationPermissionAlways_PopupDescription")
        },
        {
            typeof(LocationBasicPermission),
            new(_localizer, "ReusableBlocks_LocationPermissionInUse_PopupTitle", "ReusableBlocks_LocationPermissionAndroid_Popup_Basic")
        },
        {
            typeof(LocationInUsePermission),
            new(_localizer, "ReusableBlocks_LocationPermissionInUse_PopupTitle", "ReusableBlocks_LocationPermissionAndroid_FirstParagraph_WhileInUse")
        },
        {
            typeof(LocationPrecisePermission),
            new(_localizer, "ReusableBlocks_LocationPermissionInUse_PopupTitle", "ReusableBlocks_LocationPermissionAndroid_FirstParagraph_Precise")
        },
        {
            typeof(IgnoreBatteryOptimizations),
            new(_localizer, "Permissions_IgnoreBatteryOptimizationsDialog_Header", "Permissions_IgnoreBatteryOptimizations_DescriptionSettings")
        },
    };

    /// <summary>
    /// Resolves all four strings eagerly when constructed; the accept and cancel texts are the same
    /// for every dialog.
    /// </summary>
    private sealed class DialogContent(ILocalizer localizer, string titleKey, string messageKey)
    {
        public string Title { get; } = TrimBoldMarkers(localizer.GetString(titleKey));
        public string Message { get; } = TrimBoldMarkers(localizer.GetString(messageKey));
        public string AcceptText { get; } = localizer.GetString("Common_GoToSettings");
        public string CancelText { get; } = localizer.GetString("Common_Cancel");

        /// <summary>
        /// Removes bold markers from translated text before it reaches the alert, e.g. "Allow
        /// [b]camera[/b]" becomes "Allow camera".
        /// </summary>
        private static string TrimBoldMarkers(string input) =>
            input
                .Replace("[b]", string.Empty)
                .Replace("[/b]", string.Empty);
    }
}
