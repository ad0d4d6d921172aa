/*
 * Declares a source that returns every UtlServiceContract to be loaded.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure.UtlContractsOverride;

internal interface IContractLoader
{
    IEnumerable<UtlServiceContract> LoadAllContracts();
}
