/*
 * Declares the configuration set command with HiData<ConfigurationData> and Unit, the getter's
 * type arguments swapped.
 */
using System.Reactive;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration.Command;

public interface ISetConfigurationCommand : IHiCommand<HiData<ConfigurationData>, Unit>
{
}
