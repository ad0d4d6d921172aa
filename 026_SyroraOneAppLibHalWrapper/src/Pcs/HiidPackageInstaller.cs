/*
 * Downloads the HIID package through the PCS wrapper and, only when that reports success,
 * re-initializes the HAL and logs each installed UTL service contract at debug level. The start
 * and end of the operation are logged around this work.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.MpConfig;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs;

internal sealed class HiidPackageInstaller : IHiidPackageInstaller
{
    private readonly IPcsWrapper _pcsWrapper;
    private readonly IQueryHardwareAbstractionModel _model;
    private readonly IHalInitializer _halInitializer;
    private readonly IAppLogger<HiidPackageInstaller> _appLogger;

    public HiidPackageInstaller(IPcsWrapper pcsWrapper, IQueryHardwareAbstractionModel model, IHalInitializer halInitializer,
        IAppLogger<HiidPackageInstaller> appLogger)
    {
        _pcsWrapper = pcsWrapper;
        _model = model;
        _halInitializer = halInitializer;
        _appLogger = appLogger;
    }

    public async Task CheckForHiidPackageUpdates()
    {
        _appLogger.LogOperationStarted("Updating HIID packages...");
        // A true result is what gates re-initialization; a false result only reaches the end log
        // below.
        var result = await _pcsWrapper.DownloadHiidPackage();

        if (result)
        {
            // Initialization runs before the model is queried, so the contracts logged come from
            // the model after initialization.
            _halInitializer.Initialize();
            _model.GetInstalledUtlServiceContracts().ForEach(c => 
                _appLogger.Debug("MpConfig supported UTL services: {ServiceName} version {Version} id {ServiceId}", c.ServiceName, c.Version, c.ServiceId));
        }
        
        // Nothing here catches exceptions, so a throwing download or initializer skips this end
        // log and the exception reaches the caller.
        _appLogger.LogOperationEnded($"Updating HIID package ended with result {result}.");
    }
}
