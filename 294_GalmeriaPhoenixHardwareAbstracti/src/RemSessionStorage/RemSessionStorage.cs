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
    /// Session storage for common IMC REM sessions with class support.
    /// </summary>
    [Export(typeof(IRemSessionStorage<RemSession>), IsSingleton = true)]
    public class RemSessionStorage : RemSessionStorageBase<RemSession>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemSessionStorage"/> class.
        /// </summary>
        /// <param name="logging">The logging.</param>
        [ImportingConstructor]
        public RemSessionStorage([Instance(IsOptional = true)] Lazy<ILogging<RemSessionStorage>>? logging = null) :
            base((logging?.Value.CreateLogger<RemSessionStorageBase<RemSession>>())!)
        {
        }
    }
}
