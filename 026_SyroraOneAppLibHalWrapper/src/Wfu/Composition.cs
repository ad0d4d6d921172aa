using DryIoc;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.DataBackup;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu;

/// <summary>
/// Registers the firmware update services and the fitting data backup and restore services.
/// </summary>
public static class Composition
{
    /// <summary>
    /// Register common services.
    /// </summary>
    /// <param name="registrator">The service container.</param>
    public static void Register(IRegistrator registrator)
    {
        registrator.Register<IHalDeviceUpdateEvents, HalDeviceUpdateEvents>();
        registrator.Register<IWfuCommand, WfuCommand>();
        registrator.Register<IWfuManager, WfuManager>();
        
        // services used for fitting backup and restore
        registrator.Register<IFittingDataSerializer, FittingDataSerializer>();
        registrator.Register<IPrivateTokenStorage, WfuPrivateTokenStorage>();

        // One shared instance so every interface mapped below sees the same backup state.
        registrator.Register<FittingDataBackupRepository>(Reuse.Singleton);

        // ensure we can resolve both Internal FittingDataBackupRepository and FittingDataBackupRepository
        registrator.RegisterMapping<IFittingDataBackupRepositoryInternal, FittingDataBackupRepository>();
        // Both mappings point at the singleton above, so internal and public callers share one
        // repository instance instead of getting two.
        registrator.RegisterMapping<IFittingDataBackupRepository, FittingDataBackupRepository>();
    }
}
