using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage;

/// <summary>
/// Namespace IMC REM session storage.
/// </summary>
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage
{
    /// <summary>
    /// Session storage for IMC REM launch sessions with class support.
    /// </summary>
    [Export(typeof(IRemSessionStorage<RemLaunchSession>), IsSingleton = true)]
    public class RemLaunchSessionStorage : RemSessionStorageBase<RemLaunchSession>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemLaunchSessionStorage"/> class.
        /// </summary>
        /// <param name="logging">The logging.</param>
        [ImportingConstructor]
        public RemLaunchSessionStorage([Instance(IsOptional = true)] Lazy<ILogging<RemLaunchSessionStorage>>? logging = null) :
            base((logging?.Value.CreateLogger<RemSessionStorageBase<RemLaunchSession>>())!)
        {
        }
    }
}
