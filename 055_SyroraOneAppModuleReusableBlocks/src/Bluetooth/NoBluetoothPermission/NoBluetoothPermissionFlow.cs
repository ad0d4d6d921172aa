/*
 * Start stores the completion handler, watches for permission changes and navigates to the iOS or
 * Android screen under one navigation tag. The screens call back into
 * RequestPermissionOrOpenSettingsAsync or GoBackAsync. Every exit goes through FinishAsync, which
 * disposes the watch, removes the tagged pages and then invokes the success or failure handler.
 * The alert bar entry starts the same flow with a new handler.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;
using Syrora.OneApp.Module.Contracts;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.NoBluetoothPermission;

/// <summary>
/// Shows the missing-Bluetooth-permission screen (also from the alert bar) and closes it with success once the
/// permission is granted.
/// </summary>
public sealed class NoBluetoothPermissionFlow : INoBluetoothPermissionFlow, IAlertBarInteractionSource
{
    private readonly INavigationService _navigationService;
    private readonly IBluetoothPermissionSource _permissionSource;
    private readonly IDeviceSettingsLauncher _deviceSettingsLauncher;
    /// <summary>
    /// All pages this flow pushes share this tag, so FinishAsync can remove them together.
    /// </summary>
    private readonly NavigationTag _tag = new(nameof(NoBluetoothPermissionFlow));
    private CompletionHandler? _completionHandler;
    private IDisposable? _permissionSubscription;

    public NoBluetoothPermissionFlow(INavigationService navigationService,
        IBluetoothPermissionSource permissionSource,
        IDeviceSettingsLauncher deviceSettingsLauncher)
    {
        _navigationService = navigationService;
        _permissionSource = permissionSource;
        _deviceSettingsLauncher = deviceSettingsLauncher;
        Interactions = new Dictionary<AppMessageId, Func<Task>>
        {
            [AppMessageId.NoBluetoothPermission] = () => Start(new CompletionHandler())
        };
    }

    public IReadOnlyDictionary<AppMessageId, Func<Task>> Interactions { get; }

    public Task Start(CompletionHandler parameters)
    {
        _completionHandler = parameters;
        // A repeated Start replaces the earlier subscription, so only one watcher can finish the
        // flow.
        _permissionSubscription?.Dispose();
        // Take(1) ends the watch at the first grant, and Concat runs FinishAsync inside the
        // pipeline.
        _permissionSubscription = _permissionSource.PermissionChange
            .Where(granted => granted)
            .Take(1)
            .Select(_ => Observable.FromAsync(() => FinishAsync(true)))
            .Concat()
            .Subscribe();

        return OperatingSystem.IsIOS()
                   ? _navigationService.NavigateToAsync<NoBluetoothPermissionIosViewModel>(_tag)
                   : _navigationService.NavigateToAsync<NoBluetoothPermissionAndroidViewModel>(_tag);
    }

    public async Task RequestPermissionOrOpenSettingsAsync()
    {
        // The system dialog is asked first; once it has been refused for good only the settings page helps.
        await _permissionSource.RequestBluetoothPermission();
        // A grant from the dialog finishes the flow at once; any other answer, including null,
        // opens the settings page.
        if (await _permissionSource.IsBluetoothPermissionGranted() == true)
        {
            await FinishAsync(true);
            return;
        }

        _deviceSettingsLauncher.OpenAppOrDefaultPage();
    }

    public Task GoBackAsync() => FinishAsync(false);

    private async Task FinishAsync(bool granted)
    {
        // Disposed before navigating, so a later permission event cannot start a second finish.
        _permissionSubscription?.Dispose();
        _permissionSubscription = null;
        await _navigationService.RemovePagesAsync(_tag);
        if (granted)
        {
            await _completionHandler.InvokeSuccessHandler();
        }
        else
        {
            await _completionHandler.InvokeFailureHandler();
        }
    }
}
