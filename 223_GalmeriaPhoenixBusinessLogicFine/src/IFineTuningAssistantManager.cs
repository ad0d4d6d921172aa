/*
 * WCF contract for a fitting session: fetch the Category tree, fetch details for one solution Id,
 * and apply chosen solutions. ApplyFineTuning is one-way, so callers get no reply or fault back;
 * the two getters are request-reply.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
  [ServiceContract]
  public interface IFineTuningAssistantManager
  {
    [OperationContract(IsOneWay = false)]
    [SkipQueue]
    Category[] GetFineTuningTree(string fittingSessionId);

    [OperationContract(IsOneWay = true)]
    void ApplyFineTuning(string fittingSessionId, FineTuningAssistantPath fineTuningAssistantPath, Sideable<string> solutionIds);
    
    [OperationContract(IsOneWay = false)]
    [SkipQueue]
    SolutionInformation GetSolutionInformation(string fittingSessionId, string solutionId);
  }
}
