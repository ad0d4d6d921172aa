/*
 * Pairs a conflict decision with the execution results that it produced.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    public class CombinedResult
    {
        public ConflictDecision Decision { get; set; }

        public List<ConflictExecutionResult> Results { get; set; }
    }
}
