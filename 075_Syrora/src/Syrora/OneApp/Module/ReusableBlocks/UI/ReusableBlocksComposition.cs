/*
 * Registers the reusable blocks module on a DryIoc registrator in a fixed order: core services
 * first, then the Bluetooth and location pages, then the update, support, reconnection and error
 * pages, each paired with its view model through RegisterPage.
 */
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using DryIoc;
using Syrora.OneApp.Module.ReusableBlocks.Core;
using Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.NoBluetoothPermission;
using Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn;
using Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;
using Syrora.OneApp.Module.ReusableBlocks.Core.Location.AndroidFlow;
using Syrora.OneApp.Module.ReusableBlocks.Core.Popups;
using Syrora.OneApp.Module.ReusableBlocks.Core.Reconnection;
using Syrora.OneApp.Module.ReusableBlocks.Core.SomethingWentWrong;
using Syrora.OneApp.Module.ReusableBlocks.Core.Update;
using Syrora.OneApp.Module.ReusableBlocks.UI.Bluetooth.NoBluetoothPermission;
using Syrora.OneApp.Module.ReusableBlocks.UI.Bluetooth.TurnBluetoothOn;
using Syrora.OneApp.Module.ReusableBlocks.UI.ConsumerSupport;
using Syrora.OneApp.Module.ReusableBlocks.UI.Location;
using Syrora.OneApp.Module.ReusableBlocks.UI.Popups;
using Syrora.OneApp.Module.ReusableBlocks.UI.Reconnection;
using Syrora.OneApp.Module.ReusableBlocks.UI.SomethingWentWrong;
using Syrora.OneApp.Module.ReusableBlocks.UI.Update;

namespace Syrora.OneApp.Module.ReusableBlocks.UI;

public static class ReusableBlocksComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // Core registrations are added before any page or view model is placed on the same
        // registrator.
        ReusableBlocksCoreComposition.Configure(registrator);

        // Each RegisterPage call pairs one page type with one view model type; the platform pairs
        // go in before the shared ones below.
        RegisterPlatformViews(registrator);

        // The remaining pairs cover app update, consumer support, reconnection and three bottom
        // sheets for no internet, unavailable service and general failure.
        registrator.RegisterPage<UpdateAppPage, UpdateAppViewModel>();
        registrator.RegisterPage<ConsumerSupportView, ConsumerSupportViewModel>();
        registrator.RegisterPage<ReconnectHiPage, ReconnectViewModel>();
        registrator.RegisterPage<NoInternetBottomSheet, NoInternetViewModel>();
        registrator.RegisterPage<ServiceUnavailableBottomSheet, ServiceNotAvailableViewModel>();
        registrator.RegisterPage<SomethingWentWrongBottomSheet, SomethingWentWrongViewModel>();
    }

    /// <summary>
    /// Being private, this runs only as part of Configure.
    /// </summary>
    private static void RegisterPlatformViews(IRegistrator registrator)
    {
        registrator.RegisterPage<TurnBluetoothOnAndroidPage, TurnBluetoothOnViewModel>();
        registrator.RegisterPage<NoBluetoothPermissionAndroidPage, NoBluetoothPermissionAndroidViewModel>();
        registrator.RegisterPage<LocationPermissionAndroidPage, LocationPermissionViewModel>();
        registrator.RegisterPage<LocationEnableAndroidPage, LocationEnabledViewModel>();
    }
}
