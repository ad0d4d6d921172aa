namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    /// <summary>
    /// Interface for questionnaires manager.
    /// </summary>
    public interface IQuestionnairesManager
    {
        /// <summary>
        /// The get questionnaires.
        /// </summary>
        /// <param name="fittingSessionId">
        /// The fitting session id.
        /// </param>
        /// <returns>
        /// The questionnaires.
        /// </returns>
        QuestionnaireElement[] GetQuestionnaires(string fittingSessionId);

        /// <summary>
        /// The get questionnaire element.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <param name="questionnaireElementId">The questionnaire element id.</param>
        /// <returns>
        /// The questionnaire element.
        /// </returns>
        QuestionnaireElement GetQuestionnaireElement(string fittingSessionId, string questionnaireElementId);

        /// <summary>
        /// The set questionnaire.
        /// </summary>
        /// <param name="fittingSessionId">
        /// The fitting session id.
        /// </param>
        /// <param name="questionnaireElement">
        /// The questionnaire element.
        /// </param>
        void SetQuestionnaireElement(string fittingSessionId, QuestionnaireElement questionnaireElement);

        /// <summary>
        /// Checks if the questionnaire is applicable in current context
        /// </summary>
        /// <param name="fittingSessionId">The fitting session ID</param>
        /// <returns></returns>
        bool IsQuestionnaireApplicable(string fittingSessionId);
    }
}
