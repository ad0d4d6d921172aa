/*
 * Per-package record of cache and execute progress: acquire result and operation, planned action,
 * execute result and error code. ShouldExecute starts as true.
 */
using WixToolset.BootstrapperApplicationApi;

namespace Phoenix.Bootstrapper
{
    public class HandledBundle
    {
        public bool AcquireSuccess { get; set; }
        public ActionState ExecutePlaned { get; set; }
        public bool ExecutedSuccess { get; set; }
        public int ErrorCode { get; set; }
        public CacheResolveOperation AcquireOperation { get; set; }
        public bool ShouldExecute { get; set; } = true;
    }
}
