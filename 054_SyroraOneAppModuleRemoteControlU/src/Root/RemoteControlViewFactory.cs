/*
 * Maps each RemoteControlState to the view shown for it, and builds each view once and then reuses
 * it. GetView first checks a memory cache keyed by the state's name. On a miss, CreateView picks a
 * builder, and the result is stored under that key. The builders bind commands and values by
 * property path without setting a source, so the paths resolve against the BindingContext the view
 * inherits once it becomes the host's Content.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework.MemoryCache;
using Syrora.OneApp.Lib.UI.SharedViews;
using Syrora.OneApp.Module.RemoteControl.Core.Root;
using Syrora.OneApp.Module.RemoteControl.UI.Recovery;
using Syrora.OneApp.Module.RemoteControl.UI.SoundControl;
using Syrora.OneApp.Module.RemoteControl.UI.Views;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.RemoteControl.UI.Root;

public sealed class RemoteControlViewFactory : IRemoteControlViewFactory
{
    private readonly MemoryCache<View> _viewsCache = new();

    public View GetView(RemoteControlState remoteControlState)
    {
        // The key is the enum member's name from ToString, and a cached null is treated as a miss
        // and rebuilt.
        if (_viewsCache.TryGetValue(remoteControlState.ToString(), out var value) && value is not null)
        {
            return value;
        }

        var view = CreateView(remoteControlState);
        // AddOrUpdate replaces any null entry under this key, so later calls for the same state
        // return this exact instance.
        _viewsCache.AddOrUpdate(remoteControlState.ToString(), view);

        return view;
    }

    private static View CreateView(RemoteControlState remoteControlState)
    {
        // Unlisted enum values throw. SoundControlView is returned as is, without bindings or the
        // scroll and border wrappers.
        return remoteControlState switch
        {
            RemoteControlState.NoBluetoothPermission => CreateNoBluetoothPermission(),
            RemoteControlState.NoBluetoothOff => CreateNoBluetoothOff(),
            RemoteControlState.HIsUnpaired => CreateHIsUnpaired(),
            RemoteControlState.IncompatibleUtlServices => CreateIncompatibleUtl(),
            RemoteControlState.RemoteControlSoundControl => new SoundControlView(),
            RemoteControlState.FwUpdateUnfinished => CreateFwUpdateUnfinished(),
            RemoteControlState.FittingRecovery => CreateFittingRecovery(),
            _ => throw new ArgumentOutOfRangeException(nameof(remoteControlState), remoteControlState, null)
        };
    }

    private static View CreateNoBluetoothPermission()
    {
        var view = new NoBluetoothPermissionAndroidView();
        // String binding paths are not checked by the compiler, so renaming a view-model property
        // does not flag these lines; nameof paths elsewhere are checked.
        view.SetBinding(NoBluetoothPermissionAndroidView.GoToSettingsOptionsProperty, "GoToSettingsOptions");
        view.SetBinding(NoBluetoothPermissionAndroidView.OpenSettingsCommandProperty, "OpenSettingsCommand");
        // Scroll is applied first and the border outside it, so the card frame stays put while its
        // contents scroll.
        return view.WithScroll().WithBorder();
    }

    private static View CreateNoBluetoothOff()
    {
        var view = new TurnBluetoothOnAndroidView();
        view.SetBinding(TurnBluetoothOnAndroidView.TurnItOnCommandProperty, "TurnBluetoothOnCommand");
        return view.WithScroll().WithBorder();
    }

    /// <summary>
    /// This view and the incompatible-services view get only the border, with no scroll wrapper.
    /// </summary>
    private static View CreateHIsUnpaired()
    {
        var view = new GoToPairingFlowView();
        view.SetBinding(GoToPairingFlowView.CommandProperty, nameof(RemoteControlViewModel.OpenPairingFlowCommand));
        return view.WithBorder();
    }

    private static View CreateIncompatibleUtl()
    {
        var view = new IncompatibleUtlServicesView();
        view.SetBinding(IncompatibleUtlServicesView.CommandProperty, "UpdateAppCommand");
        return view.WithBorder();
    }

    private static View CreateFwUpdateUnfinished()
    {
        var view = new HearingAidsMutedView();
        view.SetBinding(HearingAidsMutedView.CommandProperty, "OpenWfuCommand");
        // The second binding passes the view model's UncompletedUpdateSide value into the view.
        view.SetBinding(
            HearingAidsMutedView.UncompletedHisSideProperty,
            nameof(RemoteControlViewModel.UncompletedUpdateSide));
        return view.WithScroll().WithBorder();
    }

    private static View CreateFittingRecovery()
    {
        var view = new FittingRecoveryView();
        view.SetBinding(FittingRecoveryView.RecoverCommandProperty, "RecoverCommand");
        return view.WithScroll().WithBorder();
    }
}
