/*
 * Shows a settings dialog for the MAUI permission type given as T.
 */
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Permissions;

public interface ISettingsDialogService
{
    Task ShowSettingsDialog<T>() where T : BasePlatformPermission, new();
}
