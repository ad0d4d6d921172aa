/*
 * Checks and requests runtime permissions through MAUI's Permissions API. A request first checks
 * the current status. If the platform would show a rationale, or iOS already reports a denial, the
 * user gets the settings dialog and the result is Denied with no system prompt. Otherwise the
 * system prompt runs on the main thread.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Permissions;

public sealed class PermissionHandler(
    ISettingsDialogService settingsDialogService,
    IDeviceInfo deviceInfo,
    IAppLogger<PermissionHandler> logger
) : IPermissionHandler
{
    private readonly ISettingsDialogService _settingsDialogService = settingsDialogService;
    private readonly IDeviceInfo _deviceInfo = deviceInfo;
    private readonly IAppLogger<PermissionHandler> _logger = logger;

    public Task<PermissionStatus> CheckForPermissionAsync<T>()
        where T : BasePlatformPermission, new() => Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<T>();

    public async Task<PermissionStatus> RequestPermissionAsync<T>()
        where T : BasePlatformPermission, new()
    {
        _logger.Debug("Requesting permission: {TypeName}", new object[] { typeof(T).Name }, nameof(RequestPermissionAsync));

        var status = await CheckForPermissionAsync<T>();
        // On iOS a denied permission cannot be prompted again, so the user is sent to settings;
        // ShouldShowRationale covers Android's earlier-refusal case.
        if (
            (status == PermissionStatus.Denied && _deviceInfo.GetPlatform() == Syrora.OneApp.Lib.MobileDevice.Contracts.Platform.Ios)
            || Microsoft.Maui.ApplicationModel.Permissions.ShouldShowRationale<T>()
        )
        {
            _logger.Debug(
                "Permission {TypeName} denied. Showing rationale popup.",
                new object[] { typeof(T).Name },
                nameof(RequestPermissionAsync)
            );
            await _settingsDialogService.ShowSettingsDialog<T>();
            // Denied is returned even if the user then grants the permission in settings, so
            // callers must check again.
            return PermissionStatus.Denied;
        }

        // The system request must run on the main thread, so it is marshalled there from whatever
        // thread called in.
        return await MainThread.InvokeOnMainThreadAsync(Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<T>);
    }
}
