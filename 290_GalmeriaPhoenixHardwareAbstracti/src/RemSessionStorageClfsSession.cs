/*
 * Provides the single ClfsSession storage instance and passes the optional logger to the base
 * class. The Lazy is resolved in the constructor, and a missing logger becomes null.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using System;
    using ApplicationService.LoggingService;
    using Phoenix.Composition;

    [Export(typeof(IRemSessionStorage<ClfsSession>), IsSingleton = true)]
    internal class RemSessionStorageClfsSession : RemSessionStorage<ClfsSession>
    {
        [ImportingConstructor]
        public RemSessionStorageClfsSession([Instance(IsOptional = true)] Lazy<ILogging<RemSessionStorageClfsSession>> logging = null)
            : base(logging?.Value)
        {
        }
    }
}
