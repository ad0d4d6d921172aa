/*
 * Decides how to ask for the battery-optimization exemption and remembers a refusal. Below OS
 * major 15 it returns true without asking. If the exemption is already granted, it stores false
 * and returns true. Otherwise it asks through IBatteryOptimizationsInfo only when no flag has been
 * stored yet, and stores true if the answer is no. Once any flag is stored, true or false, later
 * calls show the settings dialog and return false instead of asking again. The flag is kept as a
 * repository record with a fixed Guid.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;
using Syrora.OneApp.Lib.MobileDevice.Shared.Permissions;
using Syrora.OneApp.Lib.MobileDevice.Shared.Permissions.CustomPermissions;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Battery;

internal sealed class IgnoreBatteryOptimizationsFacade : IIgnoreBatteryOptimizationsFacade,
    IIgnoreBatteryOptimizationsStorage
{
    private readonly IBatteryOptimizationsInfo _batteryOptimizationsInfo;
    private readonly ISettingsDialogService _settingsDialogService;
    /// <summary>
    /// Every SetRequestDenied call writes a record under this one Id.
    /// </summary>
    private readonly Guid _requestDeniedGuid;

    private readonly IRepository<IgnoreBatteryOptimizationsStoreable> _repository;
    private readonly IDeviceInfo _deviceInfo;
    private readonly IAppLogger<IgnoreBatteryOptimizationsFacade> _logger;

    public IgnoreBatteryOptimizationsFacade(IBatteryOptimizationsInfo batteryOptimizationsInfo,
        ISettingsDialogService settingsDialogService,
        IRepository<IgnoreBatteryOptimizationsStoreable> repository,
        IDeviceInfo deviceInfo,
        IAppLogger<IgnoreBatteryOptimizationsFacade> logger)
    {
        this._batteryOptimizationsInfo = batteryOptimizationsInfo;
        this._settingsDialogService = settingsDialogService;
        this._repository = repository;
        this._deviceInfo = deviceInfo;
        this._logger = logger;

        this._requestDeniedGuid = Guid.Parse("A43C8821-17DE-4615-8B7D-49A964703E71");
    }

    public async Task<bool> RequestIgnoreOptimizations()
    {
        if (this._deviceInfo.OsVersion.Major < 15)
        {
            this._logger.Debug(
                "IgnoreBatteryOptimizations is not supported on Android versions below 15 (API 35). Current version: {version}",
                new object[] { this._deviceInfo.OsVersion });
            return true;
        }

        if (this._batteryOptimizationsInfo.IgnoresBatteryOptimizations)
        {
            // Writing false here means a stored record now exists, so a later loss of the
            // exemption goes to the settings dialog rather than to a new system request.
            await this.SetRequestDenied(false);
            this._logger.Debug("IgnoreBatteryOptimizations is already granted.");
            return true;
        }

        var requestDenied = await this.GetRequestDenied();

        // Null means the repository returned no record at all, so the user is asked directly just
        // this once.
        if (requestDenied is null)
        {
            var allowed = await this._batteryOptimizationsInfo.RequestIgnoreOptimizations();

            if (!allowed)
            {
                // Only a refusal is stored here; a grant stores nothing, and the next call returns
                // early at the granted check.
                await this.SetRequestDenied(true);
            }

            this._logger.Debug("IgnoreBatteryOptimizations request result: {allowed}", new object[] { allowed });

            return allowed;
        }

        this._logger.Debug("IgnoreBatteryOptimizations request was denied previously.");
        // Any stored value leads here: the user is sent to the settings dialog and false is
        // returned without checking again.
        await this._settingsDialogService.ShowSettingsDialog<IgnoreBatteryOptimizations>();
        return false;
    }

    public Task SetRequestDenied(bool value)
    {
        var storeable = new IgnoreBatteryOptimizationsStoreable(this._requestDeniedGuid, value);
        return this._repository.PutAsync(storeable);
    }

    public async Task<bool?> GetRequestDenied()
    {
        var storeables = await this._repository.GetAsync();

        // Takes the first stored record, or gives null when the repository is empty.
        var result = storeables.FirstOrDefault();

        return result?.RequestDenied;
    }
}
