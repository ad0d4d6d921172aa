/*
 * Declares distinct permission types, so each location variant can key its own settings dialog
 * while inheriting the MAUI base permission's check and request behavior.
 */
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Permissions.CustomPermissions;

public sealed class IgnoreBatteryOptimizations : BasePlatformPermission;

public sealed class LocationBasicPermission : LocationWhenInUse;

public sealed class LocationInUsePermission : LocationWhenInUse;

public sealed class LocationPrecisePermission : LocationWhenInUse;

public sealed class LocationAlwaysPermission : LocationAlways;
