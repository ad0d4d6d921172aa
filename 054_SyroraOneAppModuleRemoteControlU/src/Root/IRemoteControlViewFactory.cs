/*
 * Declares how a view is obtained for a given remote control state.
 */
using Microsoft.Maui.Controls;
using Syrora.OneApp.Module.RemoteControl.Core.Root;

namespace Syrora.OneApp.Module.RemoteControl.UI.Root;

public interface IRemoteControlViewFactory
{
    View GetView(RemoteControlState remoteControlState);
}
