/*
 * Registers the reusable block flows and facades in the DryIoc container, one private method per
 * area, all called from Configure. Several flow classes are registered once as singletons and then
 * exposed under extra interfaces with RegisterMapping, so a facade interface and the flow
 * interface its view model uses resolve to the same instance and share its state. Registrations
 * without a Reuse argument follow the container's default reuse.
 */
using DryIoc;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.NoBluetoothPermission;
using Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn;
using Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;
using Syrora.OneApp.Module.ReusableBlocks.Core.Location;
using Syrora.OneApp.Module.ReusableBlocks.Core.Location.AndroidFlow;
using Syrora.OneApp.Module.ReusableBlocks.Core.Popups;
using Syrora.OneApp.Module.ReusableBlocks.Core.Popups.Infrastructure;
using Syrora.OneApp.Module.ReusableBlocks.Core.Reconnection;
using Syrora.OneApp.Module.ReusableBlocks.Core.Update;
using Syrora.OneApp.Module.ReusableBlocks.Core.SomethingWentWrong;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;

namespace Syrora.OneApp.Module.ReusableBlocks.Core;

public static class ReusableBlocksCoreComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // RegisterMany exposes the reconnect class under its implemented service types, facade and
        // flow alike, as one singleton, so the handler stored by Start is the one Close reports
        // to.
        registrator.RegisterMany<ReconnectFlowFacade>(Reuse.Singleton);

        ConfigureBluetooth(registrator);
        ConfigureConsumerSupport(registrator);
        ConfigureLocation(registrator);
        ConfigurePopups(registrator);
        ConfigureSomethingWentWrong(registrator);
        ConfigureUpdateApp(registrator);
    }

    private static void ConfigureLocation(IRegistrator registrator)
    {
        registrator.Register<LocationAndroidFlow>(Reuse.Singleton);

        // Mappings point at the singleton registered above instead of creating a second instance.
        registrator.RegisterMapping<ILocationFlow, LocationAndroidFlow>();
        registrator.RegisterMapping<IRequestLocationFacade, LocationAndroidFlow>();
    }

    private static void ConfigureBluetooth(IRegistrator registrator)
    {
        // TurnBluetoothOn
        registrator.Register<TurnBluetoothOnFlow>(Reuse.Singleton);

        registrator.RegisterMapping<ITurnBluetoothOnFlow, TurnBluetoothOnFlow>();
        registrator.RegisterMapping<ITurnBluetoothOnFacade, TurnBluetoothOnFlow>();

        // IAlertBarInteractionSource gets several registrations: this one, the permission flow
        // mapping below, and UpdateAppFlow through RegisterMany.
        registrator.Register<IAlertBarInteractionSource, TurnBluetoothOnInteractionSource>();

        // NoBluetoothPermission
        registrator.Register<NoBluetoothPermissionFlow>(Reuse.Singleton);

        registrator.RegisterMapping<INoBluetoothPermissionFlow, NoBluetoothPermissionFlow>();
        registrator.RegisterMapping<INoBluetoothPermissionFacade, NoBluetoothPermissionFlow>();
        registrator.RegisterMapping<IAlertBarInteractionSource, NoBluetoothPermissionFlow>();
    }

    private static void ConfigureConsumerSupport(IRegistrator registrator)
    {
        registrator.Register<IConsumerSupportFacade, ConsumerSupportFacade>(Reuse.Singleton);
        // The flow has no Reuse argument, unlike the facade above it, so it follows the
        // container's default.
        registrator.Register<IConsumerSupportFlow, ConsumerSupportFlow>();
        registrator.Register<ConsumerSupport.ReportIssue.ICustomerSupportMailBodyComposer, ConsumerSupport.ReportIssue.CustomerSupportMailBodyComposer>();
        registrator.Register<IConsumerSupportAlertBarRunMode, ConsumerSupportAlertBarRunMode>(Reuse.Singleton);
    }

    private static void ConfigureUpdateApp(IRegistrator registrator)
    {
        registrator.RegisterMany<UpdateAppFlow>();
    }

    private static void ConfigureSomethingWentWrong(IRegistrator registrator)
    {
        // Singleton, so the completion handler saved by Start is still there when the view model's
        // back command calls CloseAsync.
        registrator.RegisterMany<SomethingWentWrongPopupFacade>(Reuse.Singleton);
    }

    private static void ConfigurePopups(IRegistrator registrator)
    {
        // NoInternetPopupFacade and the dismissing flow hold no state of their own, so the shared
        // popup tag, not a shared instance, links opening and dismissing.
        registrator.Register<IPopupDismissingFlow, PopupDismissingFlow>();
        registrator.Register<INoInternetPopupFacade, NoInternetPopupFacade>();
        registrator.Register<IServiceNotAvailablePopupFacade, ServiceNotAvailablePopupFacade>();
        registrator.Register<IPopupFacade, PopupFacade>();
    }
}
