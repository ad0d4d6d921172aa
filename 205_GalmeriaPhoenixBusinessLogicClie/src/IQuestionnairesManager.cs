/*
 * WCF service contract for a session's questionnaires: list all QuestionnaireElement items, fetch
 * one by its element id, store one back, and ask whether questionnaires apply at all. Queries are
 * request-reply with SkipQueue, and the store is one-way.
 */
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    [ServiceContract]
    public interface IQuestionnairesManager
    {
        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        QuestionnaireElement[] GetQuestionnaires(string fittingSessionId);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        QuestionnaireElement GetQuestionnaireElement(string fittingSessionId, string questionnaireElementId);

        [OperationContract(IsOneWay = true)]
        void SetQuestionnaireElement(string fittingSessionId, QuestionnaireElement questionnaireElement);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        bool IsQuestionnaireApplicable(string fittingSessionId);
    }
}
