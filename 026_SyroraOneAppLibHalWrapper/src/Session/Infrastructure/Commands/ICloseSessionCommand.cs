/*
 * Declares a command contract with no members that derives from the non-generic
 * IStateChangingCommand, giving this command its own type to register and resolve.
 */
using DynamicData;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;
using Syrora.OneApp.Lib.Hal.Wrapper.Session;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;
using Syrora.OneApp.Lib.Hal.Wrapper.Watchdog;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

/// <summary>
/// It takes the non-generic base, whereas IOpenSessionCommand uses
/// IStateChangingCommand&lt;string&gt; and IReinitializeSessionCommand uses
/// IStateChangingCommand&lt;Unit&gt;.
/// </summary>
public interface ICloseSessionCommand : IStateChangingCommand
{
}
