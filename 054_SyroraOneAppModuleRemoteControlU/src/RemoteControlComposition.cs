/*
 * Registers the remote control module's user interface with a DryIoc registrator. Configure first
 * runs the core module's own registration, then pairs each view with its view model: one tab, one
 * view, many pages, one notification and a view factory. It finishes with two helper methods that
 * add the Auracast pages and the desynchronized-program pages. Each registration goes through the
 * navigation extension methods, and the pairings made here are the ones the registrator holds
 * afterwards.
 */
using Syrora.OneApp.Lib.UI.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Module.Contracts.Startup.Tabs;
using Syrora.OneApp.Module.RemoteControl.Core;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Microphone;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.Core.Root;
using Syrora.OneApp.Module.RemoteControl.Core.Recovery;
using Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.RepetitiveDisconnections;
using Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Module.RemoteControl.UI.Equaliser.Microphone;
using Syrora.OneApp.Module.RemoteControl.UI.Equaliser.Streaming;
using Syrora.OneApp.Module.RemoteControl.UI.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.UI.Root;
using Syrora.OneApp.Module.RemoteControl.UI.Recovery;
using Syrora.OneApp.Module.RemoteControl.UI.SoundBooster;
using Syrora.OneApp.Module.RemoteControl.UI.SoundControl;
using Syrora.OneApp.Module.RemoteControl.UI.SoundControl.Desynchronized;
using Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;
using Syrora.OneApp.Module.RemoteControl.UI.Streaming.RepetitiveDisconnections;
using Syrora.OneApp.Module.RemoteControl.UI.Toolbox;
using Syrora.OneApp.Module.RemoteControl.UI.Tinnitus;
using DryIoc;

namespace Syrora.OneApp.Module.RemoteControl.UI;

/// <summary>
/// Static composition root for this module, with no state of its own; all of its work goes into the
/// registrator it is given.
/// </summary>
public static class RemoteControlComposition
{
    /// <summary>
    /// Entry point for the module's registrations, and the only public member. It makes no check on
    /// the registrator, so the caller supplies a valid one.
    /// </summary>
    public static void Configure(IRegistrator registrator)
    {
        // The core registrations run first, so the view models paired below are registered only
        // after the core composition has been configured.
        RemoteControlCoreComposition.Configure(registrator);
        // The tab key is the enum member's name, so SoundControl becomes the string
        // "SoundControl". Changing the enum member renames the key that the tab is registered
        // under.
        registrator.RegisterTab<RemoteControlView, RemoteControlViewModel>(TabModule.SoundControl.ToString());
        registrator.RegisterView<SoundControlView, SoundControlViewModel>();
        // Most features register two pages, a bottom sheet and an instruction page, each paired
        // with its own view model.
        registrator.RegisterPage<StreamingEqualiserBottomSheet, StreamingEqualiserViewModel>();
        registrator.RegisterPage<StreamingEqualiserInstruction, StreamingEqualiserInstructionViewModel>();
        registrator.RegisterPage<MicEqualiserBottomSheet, MicEqualiserViewModel>();
        registrator.RegisterPage<MicEqualiserInstruction, MicEqualiserInstructionViewModel>();
        registrator.RegisterPage<SoundBoosterBottomSheet, SoundBoosterViewModel>();
        registrator.RegisterPage<SoundBoosterInstruction, SoundBoosterInstructionViewModel>();
        registrator.RegisterPage<RemoteMicrophoneBottomSheet, RemoteMicrophoneViewModel>();
        registrator.RegisterPage<RemoteMicrophoneInstruction, RemoteMicrophoneInstructionViewModel>();
        registrator.RegisterPage<ChangeDeviceBottomSheet, ChangeDeviceViewModel>();
        registrator.RegisterPage<RemoteMicOffBottomSheet, RemoteMicOffViewModel>();
        registrator.RegisterPage<RecoveryStateBottomSheet, RecoveryStateBottomSheetViewModel>();
        registrator.RegisterPage<ToolboxMoreBottomSheet, ToolboxMoreViewModel>();
        registrator.RegisterPage<StreamingDevicesBottomSheet, StreamingDevicesViewModel>();
        registrator.RegisterPage<StreamingDevicesInstruction, StreamingDevicesInstructionViewModel>();
        registrator.RegisterPage<ManageDeviceBottomSheet, ManageDeviceViewModel>();
        registrator.RegisterPage<SingleDeviceInfoBottomSheet, SingleDeviceInfoViewModel>();
        registrator.RegisterPage<TinnitusModulationBottomSheet, TinnitusModulationViewModel>();
        registrator.RegisterPage<TinnitusLearnMoreView, TinnitusLearnMoreViewModel>();
        // Notifications go through their own extension method, separate from pages and views, and
        // pair a notification with a notification model.
        registrator.RegisterNotification<RepetitiveDisconnectionsNotification, RepetitiveDisconnectionsNotificationModel>();
        // The view factory is registered by interface, so it can be resolved as
        // IRemoteControlViewFactory.
        registrator.Register<IRemoteControlViewFactory, RemoteControlViewFactory>();
        // These two calls add to the same registrator and run after all of the registrations
        // above.
        ConfigureAuracast(registrator);
        ConfigureDesynchronized(registrator);
    }

    /// <summary>
    /// The broadcast audio (Auracast) join pages and the page showing the joined broadcast's state.
    /// </summary>
    private static void ConfigureAuracast(IRegistrator registrator)
    {
        // No using directive imports the Auracast namespaces, so both pages and view models are
        // written with namespace prefixes.
        registrator.RegisterPage<Auracast.AuracastPage, Core.Auracast.AuracastViewModel>();
        registrator.RegisterPage<Auracast.AuracastQrScanPage, Core.Auracast.AuracastQrScanViewModel>();
        registrator.RegisterPage<Auracast.AuracastJoinBottomSheet, Core.Auracast.AuracastJoinViewModel>();
        registrator.RegisterPage<Auracast.AuracastInvalidCodeBottomSheet, Core.Auracast.AuracastInvalidCodeViewModel>();
        registrator.RegisterPage<Auracast.AuracastTurnOffSounds, Core.Auracast.AuracastTurnOffSoundsViewModel>();
        // The container page sits in the StateViews sub-namespace, while its view model lives
        // beside the other Auracast view models.
        registrator.RegisterPage<Auracast.StateViews.ContainerPage, Core.Auracast.ContainerViewModel>();
    }

    /// <summary>
    /// Pairs the pages shown when a hearing program is out of sync with the page for
    /// SingleHiConnectedInfo.
    /// </summary>
    private static void ConfigureDesynchronized(IRegistrator registrator)
    {
        registrator.RegisterPage<ProgramDesynchronizedBottomSheet, ProgramDesynchronizedBottomSheetViewModel>();
        registrator.RegisterPage<SingleHiConnectedInfoBottomSheet, SingleHiConnectedInfoViewModel>();
    }
}
