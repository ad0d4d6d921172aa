/*
 * Catalog of detect operations, each an OperationInfo with parameter names and types.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.HIConnectionManager
{
    public class DetectCatalog
    {
        public System.Collections.Generic.ICollection<OperationInfo> Operations { get; set; }
    }
}
