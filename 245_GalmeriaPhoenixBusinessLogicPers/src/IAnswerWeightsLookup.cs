/*
 * Contract giving string-keyed integer answer weights for a rule-state type.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.PersonalizationEngine
{
    public interface IAnswerWeightsLookup
    {
        IDictionary<string, int> GetAnswerWeights<TRuleState>();
    }
}
