/*
 * Catalog whose only content is a settable collection of OperationInfo descriptions.
 */
using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HIConnection
{
    public class DetectCatalog
    {
        public ICollection<OperationInfo> Operations { get; set; }
    }
}
