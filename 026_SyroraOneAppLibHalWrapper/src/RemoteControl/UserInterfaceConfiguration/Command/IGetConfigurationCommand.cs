/*
 * Declares the user interface configuration get command as IHiCommand with Unit and
 * HiData<ConfigurationData>.
 */
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration;
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration.Command;

/// <summary>
/// Its type arguments are those of ISetConfigurationCommand in reverse order, so a
/// HiData&lt;ConfigurationData&gt; read here has exactly the type that setter takes.
/// </summary>
public interface IGetConfigurationCommand : IHiCommand<Unit, HiData<ConfigurationData>>
{
}
