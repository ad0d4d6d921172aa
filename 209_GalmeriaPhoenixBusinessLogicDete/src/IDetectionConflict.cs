/*
 * Contract for a conflict check that reports the conflict types found and whether to proceed.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    internal interface IDetectionConflict
    {
        bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound);
        bool ShouldProceed { get; }
    }
}
