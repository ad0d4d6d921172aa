using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.ClientManager.Util;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Configuration.Export;
using System;
using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.ClinicalPatient;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    /// <summary>
    /// Registered as a singleton, so it keeps no per-session state. All session data is read from
    /// and written to session storage on each call.
    /// </summary>
    [Export("Implementation", typeof(IQuestionnairesManager), IsSingleton = true)]
    public class QuestionnairesManager : IQuestionnairesManager
    {
        /// <summary>
        /// The session storage.
        /// </summary>
        private readonly Lazy<ISessionStorage> sessionStorage;

        /// <summary>
        /// The personalization engine.
        /// </summary>
        private readonly Lazy<IPersonalizationEngine> personalizationEngine;

        /// <summary>
        /// The prescription engine.
        /// </summary>
        private readonly Lazy<IPrescriptionEngine> prescriptionEngine;

        /// <summary>
        /// The fitting engine event broker.
        /// </summary>
        private readonly Lazy<IFittingEngineEventBroker> callback;

        /// <summary>
        /// The query variability model
        /// </summary>
        private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionnairesManager"/> class.
        /// </summary>
        /// <param name="sessionStorage">
        /// The session storage.
        /// </param>
        /// <param name="personalizationEngine">
        /// The personalization engine.
        /// </param>
        /// <param name="prescriptionEngine">
        /// The prescription engine.
        /// </param>
        /// <param name="callback">
        /// The fitting engine event broker.
        /// </param>
        /// <param name="queryVariabilityModel">
        /// The query variability model.
        /// </param>
        [ImportingConstructor]
        public QuestionnairesManager(
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IPersonalizationEngine> personalizationEngine,
            Lazy<IPrescriptionEngine> prescriptionEngine,
            Lazy<IFittingEngineEventBroker> callback,
            Lazy<IQueryVariabilityModel> queryVariabilityModel)
        {
            this.sessionStorage = sessionStorage;
            this.personalizationEngine = personalizationEngine;
            this.callback = callback;
            this.prescriptionEngine = prescriptionEngine;
            this.queryVariabilityModel = queryVariabilityModel;
        }

        /// <summary>
        /// The get questionnaires.
        /// </summary>
        /// <param name="fittingSessionId">
        /// The fitting session id.
        /// </param>
        /// <returns>
        /// The questionnaires.
        /// </returns>
        public QuestionnaireElement[] GetQuestionnaires(string fittingSessionId)
        {
            // Returns what the personalization engine builds from the session. Answers stored by
            // SetQuestionnaireElement matter here only as far as the engine reads them back from
            // the session.
            SessionData sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            return this.personalizationEngine.Value.GetQuestionnaires(sessionData);
        }

        /// <summary>
        /// The get questionnaire element.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <param name="questionnaireElementId">The questionnaire element id.</param>
        /// <returns>
        /// The questionnaire element.
        /// </returns>
        public QuestionnaireElement GetQuestionnaireElement(string fittingSessionId, string questionnaireElementId)
        {
            var elements = this.GetQuestionnaires(fittingSessionId);
            // Searches the same set that GetQuestionnaires returns, not the stored answer copy
            // read by GetAllQuestionnaires. Returns null when the id is not found.
            return FindQuestionnaireElement(elements, questionnaireElementId);
        }

        /// <summary>
        /// The set questionnaire.
        /// </summary>
        /// <param name="fittingSessionId">
        /// The fitting session id.
        /// </param>
        /// <param name="questionnaireElement">The questionnaire.</param>
        public void SetQuestionnaireElement(string fittingSessionId, QuestionnaireElement questionnaireElement)
        {
            // This array is changed in place by the steps below, and is then written back to the
            // session as the updated answer set.
            var existingQuestionnaires = this.GetAllQuestionnaires(fittingSessionId);
            // Indexing the stored set makes elements, questions and answers that share an id point
            // to a single instance. A copy into that instance therefore updates every place the id
            // occurs.
            var existingDictionary = OptimizeQuestionnaires(existingQuestionnaires);

            // If the questionnaire is unknown, don't bother continuing
            var elementFound = existingDictionary.Elements.ContainsKey(questionnaireElement.Id);
            // An element id absent from the stored set is ignored: nothing is saved, no rules are
            // rebuilt and no event is raised.
            if (!elementFound)
            {
                return;
            }

            // The incoming element gets its own index, so its answers can be compared by id with
            // the stored ones.
            var newDictionary = OptimizeQuestionnaires(new[] { questionnaireElement });
            // This must run before CopyFrom below. After the copy the selections are equal, and
            // the change would not be detected.
            var isRelevant = this.IsQuestionnaireUpdated(newDictionary, existingDictionary);

            // Copies the incoming values into the indexed objects, which live inside
            // existingQuestionnaires. Every incoming answer, question and element id must already
            // be in the stored set, or the copy throws.
            existingDictionary.CopyFrom(newDictionary);

            // If no write transaction is obtained, nothing is stored and no event is raised.
            if (this.sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction transaction))
            {
                using (transaction)
                {
                    // The questionnaires must be stored before rules are rebuilt, because the
                    // engine derives the rules from this client data.
                    transaction.Session.ClientData.SocialClient.PersonalizationQuestionnaires = existingQuestionnaires;

                    var clientData = transaction.Session.ClientData;
                    var insDataSides = transaction.Session.InstrumentSelection;

                    var newRules = this.personalizationEngine.Value.GetPersonalizationRules(clientData, insDataSides);
                    var existingRules = transaction.Session.ClientData.ClinicalPatient.PersonalizationRules;
                    var p1RationaleInSession = Helper.GetP1RationaleNames(transaction.Session).AsEnumerable().FirstOrDefault();
                    // The comparison takes the first P1 rationale name in the session, or null
                    // when there is none. A rules change triggers re-prescription only together
                    // with isApplicable below.
                    var areRulesUpdated = !Helper.ArePersonalizationRulesEqual(existingRules, newRules, p1RationaleInSession);
                    transaction.Session.ClientData.ClinicalPatient.PersonalizationRules = newRules;

                    if (isRelevant)
                    {
                        // These flags are set only when an answer selection actually changed.
                        // Re-saving identical answers leaves the session saved.
                        transaction.Session.ClientData.ClinicalPatient.PersonalizationProfileUpdated = true;
                        transaction.Session.IsSaved = false;
                    }

                    // ReprescribeAndCommit reads FittingControlState.FittingMode without a null
                    // check, so the state must exist before that call.
                    if (transaction.Session.FittingControlState == null)
                    {
                        transaction.Session.FittingControlState = new FittingControlState();
                    }

                    var isApplicable = this.IsQuestionnaireApplicable(insDataSides);

                    // Exactly one path commits the transaction. Either ReprescribeAndCommit
                    // commits it, or the plain commit below does.
                    if (areRulesUpdated && isApplicable)
                    {
                        Util.PersonalizationMethodHelper.ReprescribeAndCommit(
                            fittingSessionId,
                            transaction,
                            this.prescriptionEngine.Value,
                            ReprescriptionCause.ClientProfileModified,
                            this.callback.Value);
                    }
                    else
                    {
                        transaction.Commit();
                    }

                    // Raised after the commit on both paths, so listeners read the stored answers.
                    this.OnQuestionnaireQuestionAnswered(transaction.FittingSessionId);
                }
            }
        }

        /// <summary>
        /// The get all questionnaires.
        /// </summary>
        /// <param name="fittingSessionId">
        /// The fitting session id.
        /// </param>
        /// <returns>
        /// The questionnaires.
        /// </returns>
        private QuestionnaireElement[] GetAllQuestionnaires(string fittingSessionId)
        {
            SessionData sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            // A missing session or missing client data gives an empty array.
            // SetQuestionnaireElement then finds no element and returns early.
            var result = sessionData?.ClientData?.SocialClient?.PersonalizationQuestionnaires ?? Array.Empty<QuestionnaireElement>();
            return result;
        }

        /// <summary>
        /// The find questionnaire element.
        /// </summary>
        /// <param name="elements">
        /// All questionnaires.
        /// </param>
        /// <param name="elementId">The element id.</param>
        /// <returns>
        /// The search result.
        /// </returns>
        private static QuestionnaireElement FindQuestionnaireElement(QuestionnaireElement[] elements, string elementId)
        {
            // Depth-first search using an explicit stack, with no recursion. Roots are pushed in
            // order, so the last root is searched first. Ids are compared with ordinal,
            // case-sensitive equality.
            QuestionnaireElement result = null;

            Stack<QuestionnaireElement> stack = new Stack<QuestionnaireElement>();
            if (elements != null)
            {
                foreach (var e in elements)
                {
                    stack.Push(e);
                }
            }

            while (stack.Count > 0)
            {
                QuestionnaireElement element = stack.Pop();
                // An element with a null id is skipped together with its whole subtree.
                if (element != null && element.Id != null)
                {
                    if (element.Id.Equals(elementId))
                    {
                        result = element;
                        break;
                    }
                    else
                    {
                        // The children of a matching element are never searched. The first match
                        // popped is returned.
                        if (element.Elements != null)
                        {
                            foreach (QuestionnaireElement e in element.Elements)
                            {
                                stack.Push(e);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The get questionnaire dict.
        /// </summary>
        /// <param name="elements">
        /// All questionnaires.
        /// </param>
        /// <returns>
        /// The object containing dictionary collections with questionnaire items.
        /// </returns>
        private static QuestionnairesDictionary OptimizeQuestionnaires(QuestionnaireElement[] elements)
        {
            // Builds id-to-instance indexes over the whole tree and changes the tree itself.
            // Repeated ids are collapsed so each one points to the first instance indexed. Because
            // roots are taken from a stack, that is the one from the last root.
            QuestionnairesDictionary results = new QuestionnairesDictionary();
            Stack<QuestionnaireElement> stack = new Stack<QuestionnaireElement>();
            if (elements != null)
            {
                foreach (var e in elements)
                {
                    stack.Push(e);
                }
            }

            while (stack.Count > 0)
            {
                QuestionnaireElement element = stack.Pop();
                if (element != null)
                {
                    // Questions are indexed even for elements with a null id. A question or answer
                    // with a null id makes the dictionary throw.
                    OptimizeQuestions(element.Questions, results);

                    if (element.Id != null)
                    {
                        if (results.Elements.TryGetValue(element.Id, out QuestionnaireElement value))
                        {
                            // For a repeated element id, the fields of the first indexed instance
                            // overwrite this one, so both copies end up sharing the same children
                            // and questions.
                            element.CopyFrom(value);
                        }
                        else
                        {
                            results.Elements.Add(element.Id, element);
                        }
                    }

                    if (element.Elements != null)
                    {
                        foreach (QuestionnaireElement e in element.Elements)
                        {
                            stack.Push(e);
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// The get questions dict.
        /// </summary>
        /// <param name="questions">
        /// The questions.
        /// </param>
        /// <param name="dict">The dict.</param>
        private static void OptimizeQuestions(Question[] questions, QuestionnairesDictionary dict)
        {
            if (questions == null)
            {
                return;
            }

            for (int i = 0; i < questions.Length; i++)
            {
                if (dict.Questions.TryGetValue(questions[i].Id, out Question value))
                {
                    // A repeated question id is replaced in the array by the already indexed
                    // instance. The answers of the replaced question are never indexed.
                    questions[i] = value;
                }
                else
                {
                    OptimizeAnswers(questions[i].Answers, dict);
                    dict.Questions.Add(questions[i].Id, questions[i]);
                }
            }
        }

        /// <summary>
        /// The get answers dict.
        /// </summary>
        /// <param name="answers">
        /// The answers.
        /// </param>
        /// <param name="dict">The dict.</param>
        private static void OptimizeAnswers(Answer[] answers, QuestionnairesDictionary dict)
        {
            if (answers == null)
            {
                return;
            }

            for (int i = 0; i < answers.Length; i++)
            {
                if (dict.Answers.TryGetValue(answers[i].Id, out Answer value))
                {
                    // A repeated answer id is replaced by the shared instance, so one answer
                    // object can appear under several questions.
                    answers[i] = value;
                }
                else
                {
                    dict.Answers.Add(answers[i].Id, answers[i]);
                }
            }
        }

        /// <summary>
        /// The is questionnaire updated.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="destination">
        /// The existing dictionary.
        /// </param>
        /// <returns>
        /// The result
        /// </returns>
        private bool IsQuestionnaireUpdated(QuestionnairesDictionary source, QuestionnairesDictionary destination)
        {
            foreach (var answer in source.Answers)
            {
                // Single throws if an incoming answer id is not in the stored set, or matches it
                // more than once. Only IsSelected is compared; key changes do not count as an
                // update.
                var currAnswer = destination.Answers.Single(a => a.Value.Id == answer.Value.Id);
                if (answer.Value.IsSelected != currAnswer.Value.IsSelected)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if the questionnaire is applicable in the current session
        /// </summary>
        /// <param name="fittingSessionId"></param>
        /// <returns></returns>
        public bool IsQuestionnaireApplicable(string fittingSessionId)
        {
            var session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            // This assumes the session exists; a missing session is not handled here.
            var instrumentSelection = session.InstrumentSelection;
            return IsQuestionnaireApplicable(instrumentSelection);
        }

        /// <summary>
        /// Checks if the questionnaire is applicable
        /// </summary>
        /// <param name="selectionData">The instrument selection.</param>
        /// <returns></returns>
        private bool IsQuestionnaireApplicable(Sideable<InstrumentSelectionData> selectionData)
        {
            // If there is no selection, we don't automatically know if there's an applicable ISP
            // for questionnaires.
            if (selectionData == null)
            {
                return false;
            }

            // True if any fitted side supports questionnaires.
            return selectionData.Any(x => this.IsQuestionnaireApplicable(x.InstrumentKey));
        }

        /// <summary>
        /// Checks if the questionnaire is applicable
        /// </summary>
        /// <param name="instrumentKey">The instrument Key.</param>
        /// <returns></returns>
        private bool IsQuestionnaireApplicable(HipcConfiguration instrumentKey)
        {
            // Condition using CV - FVM.PersonalizationPrescription.Available, use instrumentKey
            var ifType = instrumentKey.ToHearingDeviceConfiguration();
            // A device-level variant, when present, decides on its own. Any value other than the
            // available one means not applicable.
            var modelQuestionnaireAvailability = this.queryVariabilityModel.Value.GetVariant(ifType, "FVM.PersonalizationPrescription");
            if (modelQuestionnaireAvailability != null)
                return modelQuestionnaireAvailability == "FVM.PersonalizationPrescription.Available";

            // Condition using CV - FSVM.PersonalizationInputTool.Questionnaire1
            var inputToolAvailability = this.queryVariabilityModel.Value.GetVariant("FSVM.PersonalizationInputTool");
            // Used only when the device defines no personalization variant. The fitting-software
            // input tool must then be questionnaire-based.
            var fittingSoftwareQuestionnaireAvailability = (inputToolAvailability == "FSVM.PersonalizationInputTool.Questionnaire1");

            // Condition using Device Configuration - FVM.NoiseSuppressionControl != FVM.NoiseSuppressionControl.Basic;
            var deviceNoiseSuupressionAvailability = this.queryVariabilityModel.Value.GetVariant(ifType, "FVM.NoiseSuppressionControl");
            // A missing noise-suppression variant does not equal Basic, so it counts as supported.
            var deviceOverallNoiseSupression = (deviceNoiseSuupressionAvailability != "FVM.NoiseSuppressionControl.Basic");

            // Combine condion for CV+DeviceConfiguration
            var isQuestionnaireApplicable = fittingSoftwareQuestionnaireAvailability && deviceOverallNoiseSupression;
            return isQuestionnaireApplicable;
        }

        /// <summary>
        /// Inform interested listeners that a questionnaire question has been answered.
        /// </summary>
        /// <param name="fittingSessionId">The identifier of the fitting session to which the answer belongs.</param>
        private void OnQuestionnaireQuestionAnswered(string fittingSessionId)
        {
            this.callback.Value.QuestionnaireQuestionAnswered(fittingSessionId);
        }
    }
}
