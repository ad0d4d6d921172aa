using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp;

public sealed partial class App
{
    /// <summary>
    /// Runs the startup flow (storage migration, start services, consent or pairing, home); OnStart does not wait for
    /// it, a failure is logged.
    /// </summary>
    private void StartApp()
    {
        _startupFacade.Value.Start().ContinueWith(task => _logger.Value.Error(task.Exception, "Startup failed"),
            TaskContinuationOptions.OnlyOnFaulted);
    }
}
