/*
 * Turns a client's answered personalization questionnaires into personalization rules, and decides
 * which questionnaires apply to a client. GetPersonalizationRules copies the client's
 * questionnaires and gets a severity string from the audiogram processing engine. It then fills
 * every unanswered question with the configured default answer and passes the result to
 * CalculateRules. CalculateRules keeps the questionnaire ids that both apply by age, experience
 * and severity (GetQuestionnaireIds) and are present, and runs three rule calculators for each
 * kept id. Most calculators score one questionnaire element by summing answer weights and
 * comparing the sum with configured thresholds. GetQuestionnaires uses the same applicability
 * test, plus a configured variant list, to filter and copy the session's questionnaires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.PersonalizationEngine
{
    /// <summary>
    /// Exported as a singleton, so one instance is shared by all importers. It holds no mutable
    /// state of its own, only the lazy dependencies assigned in the constructor.
    /// </summary>
    [Export(typeof(QuestionnairesEngine), IsSingleton = true)]
    public class QuestionnairesEngine
    {
        /// <summary>
        /// Severity strings are matched by exact, case-sensitive equality against what GetSeverity
        /// returns. Profound, Severe and ModerateSevere send adults to PreferenceManager C and make
        /// IsNonPowerSeverity false.
        /// </summary>
        private const string SeverityProfound = "Profound";

        private const string SeveritySevere = "Severe";

        private const string SeverityModerateSevere = "ModerateSevere";

        private const string SeverityMildModerate = "MildModerate";

        private const string SeverityUndefined = "Undefined";

        /// <summary>
        /// Questionnaire ids must equal QuestionnaireElement.Id values exactly, because matching
        /// uses string Contains, Intersect and Equals.
        /// </summary>
        private const string QuestionnairePreferenceManagerA = "Questionnaire.PreferenceManager.A";

        private const string QuestionnairePreferenceManagerB = "Questionnaire.PreferenceManager.B";

        private const string QuestionnairePreferenceManagerC = "Questionnaire.PreferenceManager.C";

        private const string QuestionnairePersonalPrescriptionQuestions = "Questionnaire.PersonalPrescriptionQuestions";

        private const string QuestionnaireSoundPreference = "Questionnaire.SoundPreference";

        /// <summary>
        /// Each dependency is resolved only when its Value is first read; GetQuestionnaireIds, for
        /// example, reads none of them.
        /// </summary>
        private readonly Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine;

        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;

        private readonly Lazy<IAnswerWeightsLookup> answerWeightsLookup;

        private readonly Lazy<IThresholdsLookup> thresholdsLookup;

        private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;
        
        [ImportingConstructor]
        public QuestionnairesEngine(
            Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine,
            Lazy<IQueryComponentConfiguration> componentConfiguration,
            Lazy<IAnswerWeightsLookup> answerWeightsLookup,
            Lazy<IThresholdsLookup> thresholdsLookup,
            Lazy<IQueryVariabilityModel> queryVariabilityModel)
        {
            this.audiogramProcessingEngine = audiogramProcessingEngine;
            this.componentConfiguration = componentConfiguration;
            this.answerWeightsLookup = answerWeightsLookup;
            this.thresholdsLookup = thresholdsLookup;
            this.queryVariabilityModel = queryVariabilityModel;
        }

        /// <summary>
        /// The steps run in a fixed order. Questionnaires are copied first, then
        /// CompleteQuestionnaires selects defaults on the copies. That must happen before
        /// CalculateRules, whose scoring expects exactly one selected answer per question. A null
        /// instruments argument is replaced by an empty Sideable before it reaches GetSeverity.
        /// </summary>
        public PersonalizationRule[] GetPersonalizationRules(ClientData clientData, Sideable<InstrumentSelectionData> instruments)
        {
            var patient = clientData.ClinicalPatient;
            var client = clientData?.SocialClient ?? new SocialClient();
            instruments = instruments ?? new Sideable<InstrumentSelectionData>();

            // A fresh array of Copy() results is built, so default answers are selected on those
            // objects and not on the entries of the client's own array. A null entry stays null
            // and is skipped later.
            var questionnaireCount = client.PersonalizationQuestionnaires?.Length ?? 0;
            QuestionnaireElement[] questRaires = new QuestionnaireElement[questionnaireCount];
            for (int i = 0; i < questionnaireCount; i++)
            {
                questRaires[i] = client.PersonalizationQuestionnaires[i]?.Copy();
            }

            string severity = this.audiogramProcessingEngine.Value.GetSeverity(patient.ToClinicalPatientData(), instruments);

            QuestionnaireElement[] questionnaires = this.CompleteQuestionnaires(questRaires);

            return CalculateRules(patient.AgeInMonths, patient.Experience, severity, questionnaires);
        }

        /// <summary>
        /// Returns the ids of the questionnaires that apply to a client. SoundPreference always
        /// applies. Under-18s also get PersonalPrescriptionQuestions. Adults get exactly one
        /// PreferenceManager: C for Profound, Severe or ModerateSevere, otherwise A if new and B if
        /// experienced. For example, 360 months, MildModerate, left New and right anything else
        /// gives SoundPreference then PreferenceManager.B.
        /// </summary>
        public string[] GetQuestionnaireIds(int ageInMonths, Sideable<ClientExperience> experience, string severity)
        {
            experience = experience ?? new Sideable<ClientExperience> { Left = ClientExperience.New, Right = ClientExperience.New };
            // A client counts as experienced if either side is anything other than New; a null
            // experience counts as new on both sides.
            var isExperienced = experience.Left != ClientExperience.New || experience.Right != ClientExperience.New;
            // Integer division truncates, so 215 months gives 17 years and the client is still
            // treated as under 18.
            var ageInYears = ageInMonths / 12;

            // Any severity outside the three listed, including null or Undefined, takes the A/B
            // branch. The result keeps this table's order.
            return new[]
            {
                new { Condition = true, QuestionnaireId = QuestionnaireSoundPreference },
                new { Condition = ageInYears < 18, QuestionnaireId = QuestionnairePersonalPrescriptionQuestions },
                new { Condition = ageInYears >= 18 && !(new[] { SeverityProfound, SeveritySevere, SeverityModerateSevere }).Contains(severity) && !isExperienced, QuestionnaireId = QuestionnairePreferenceManagerA },
                new { Condition = ageInYears >= 18 && !(new[] { SeverityProfound, SeveritySevere, SeverityModerateSevere }).Contains(severity) && isExperienced, QuestionnaireId = QuestionnairePreferenceManagerB },
                new { Condition = ageInYears >= 18 && (new[] { SeverityProfound, SeveritySevere, SeverityModerateSevere }).Contains(severity), QuestionnaireId = QuestionnairePreferenceManagerC }

            }
            .Where(p => p.Condition)
            .Select(q => q.QuestionnaireId)
            .ToArray();
        }

        /// <summary>
        /// Returns copies of the session's questionnaires that pass two filters. The first is the
        /// configured variant list selected by the PersonalizationInputTool variant. The second is
        /// the client-specific applicability test. The result keeps the order of the session's
        /// questionnaires, and null entries are dropped.
        /// </summary>
        public QuestionnaireElement[] GetQuestionnaires(SessionData sessionData)
        {
            var defaultQuestionnaires = sessionData?.ClientData?.SocialClient?.PersonalizationQuestionnaires ?? Array.Empty<QuestionnaireElement>();

            // The variant name picks which QuestionnairesVariants groups apply. The allowed ids
            // are the union of the Questionnaires lists of every group whose Id matches. If no
            // group matches, nothing passes the filter.
            var personalizationInputTool = this.queryVariabilityModel.Value.GetVariant("FSVM.PersonalizationInputTool");
            var rootObject = Serialization.FromXml<QuestionnairesVariantsRoot>(this.componentConfiguration.Value.GetConfigurationDocument("PersonalizationEngine", "QuestionnairesVariants").CreateReader(), new SerializationOptions { UseXmlSerializer = true });
            var allowedQuestionnaireIds = rootObject.QuestionnairesVariants.Where(g => g.Id == personalizationInputTool).SelectMany(v => v.Questionnaires);

            var filteredQuestionnaires = defaultQuestionnaires.Where(q => q != null && allowedQuestionnaireIds.Contains(q.Id)).ToArray();
            // This computes severity from the session's instrument selection and applies the same
            // age, experience and severity rules used when rules are calculated.
            var clientSpecificQuestionnaireIds = this.GetClientSpecificQuestionnaireIds(sessionData);
            return filteredQuestionnaires.Where(p => clientSpecificQuestionnaireIds.Contains(p.Id)).Select(q => q.Copy()).ToArray();
        }

        /// <summary>
        /// Only ids that are both applicable and present in the questionnaires produce rules. Each
        /// such id yields three rules. The output follows the order of the table below, not the
        /// order of the input.
        /// </summary>
        private PersonalizationRule[] CalculateRules(int ageInMonths, Sideable<ClientExperience> experience, string severity, QuestionnaireElement[] questionnaires)
        {
            // Intersect also removes duplicate ids, so a questionnaire listed twice still produces
            // its three rules only once.
            var questionnaireIds = this.GetQuestionnaireIds(ageInMonths, experience, severity).Intersect(questionnaires.Where(q => q != null).Select(q => q.Id)).ToArray();

            Func<int, string, QuestionnaireElement[], string, PersonalizationRule> calculateBrightnessRule = CalculateBrightnessRule;
            Func<int, string, QuestionnaireElement[], string, PersonalizationRule> calculateHelpRule = (a, s, q, id) => CalculateHelpRule(a, q, id);
            // Soft gain depends on the brightness outcome, so the brightness rule is computed
            // again with the same inputs to get its state. This is safe because the element is
            // known to be present.
            Func<int, string, QuestionnaireElement[], string, PersonalizationRule> calculateSoftGainRule = (a, s, q, id) => CalculateSoftGainRule(s, q, id, CalculateBrightnessRule(a, s, q, id).Value.State);
            // PersonalPrescriptionQuestions yields fixed states regardless of answers: Standard
            // brightness, VeryHigh help and Neutral soft gain. PreferenceManager A, B and C share
            // the same answer-driven calculators. SoundPreference yields assistance, gain relax
            // and transient noise reduction rules.
            var rules = new[]
            {
                new { Id = QuestionnairePersonalPrescriptionQuestions, RulesFunction = new[] { (Func<int, string, QuestionnaireElement[], string, PersonalizationRule>)((a, s, q, id) => new BrightnessRule { Value = new BrightnessRuleState { State = BrightnessRuleState.PossibleStates.Standard } }), (Func<int, string, QuestionnaireElement[], string, PersonalizationRule>)((a, s, q, id) => new HelpRule { Value = new HelpRuleState { State = HelpRuleState.PossibleStates.VeryHigh } }), (Func<int, string, QuestionnaireElement[], string, PersonalizationRule>)((a, s, q, id) => new SoftGainRule { Value = new SoftGainRuleState { State = SoftGainRuleState.PossibleStates.Neutral } }) } },
                new { Id = QuestionnairePreferenceManagerA, RulesFunction = new[] { calculateBrightnessRule, calculateHelpRule, calculateSoftGainRule } },
                new { Id = QuestionnairePreferenceManagerB, RulesFunction = new[] { calculateBrightnessRule, calculateHelpRule, calculateSoftGainRule } },
                new { Id = QuestionnairePreferenceManagerC, RulesFunction = new[] { calculateBrightnessRule, calculateHelpRule, calculateSoftGainRule } },
                new { Id = QuestionnaireSoundPreference, RulesFunction = new[] { (Func<int, string, QuestionnaireElement[], string, PersonalizationRule>)((a, s, q, id) => this.CalculateAssistanceRule(q, id)), (Func<int, string, QuestionnaireElement[], string, PersonalizationRule>)((a, s, q, id) => this.CalculateGainRelaxRule(q, id)), (Func<int, string, QuestionnaireElement[], string, PersonalizationRule>)((a, s, q, id) => this.CalculateTransientNoiseReductionRule(q, id)) } }
            };

            return rules
                .Where(p => questionnaireIds.Contains(p.Id))
                .SelectMany(r => r.RulesFunction.Select(rule => rule(ageInMonths, severity, questionnaires, r.Id))).ToArray();
        }

        /// <summary>
        /// The element lookup searches nested elements as well as top-level ones. Ids must be
        /// unique across all of them, or SingleOrDefault throws InvalidOperationException.
        /// </summary>
        private PersonalizationRule CalculateTransientNoiseReductionRule(QuestionnaireElement[] q, string id)
        {
            var element = GetQuestionnaireElements(q).SingleOrDefault(p => p.Id.Equals(id));
            if (element == null)
            {
                return null;
            }

            var lookup = answerWeightsLookup.Value.GetAnswerWeights<TransientNoiseReductionRuleState>();
            var thresholds = this.thresholdsLookup.Value.GetThresholds<TransientNoiseReductionRuleState>();
            var score = this.GetQuestionnaireScore(element, lookup);
            // The ladder needs at least two thresholds, in ascending order. With thresholds 3 and
            // 6, a score of 2 gives Off, 3 to 5 give Low, and 6 or more give High.
            if (score < thresholds[0])
            {
                return new TransientNoiseReductionRule { State = TransientNoiseReductionRuleState.Off };
            }
            else if (score < thresholds[1])
            {
                return new TransientNoiseReductionRule { State = TransientNoiseReductionRuleState.Low };
            }
            else
            {
                return new TransientNoiseReductionRule { State = TransientNoiseReductionRuleState.High };
            }
        }

        private PersonalizationRule CalculateGainRelaxRule(QuestionnaireElement[] q, string id)
        {
            var element = GetQuestionnaireElements(q).SingleOrDefault(p => p.Id.Equals(id));
            if (element == null)
            {
                return null;
            }

            var lookup = this.answerWeightsLookup.Value.GetAnswerWeights<GainRelaxRuleState>();
            var thresholds = this.thresholdsLookup.Value.GetThresholds<GainRelaxRuleState>();
            var score = this.GetQuestionnaireScore(element, lookup);
            // Three ascending thresholds are needed, and a higher score means less relax. With
            // thresholds 2, 4 and 6, a score of 5 falls below 6 but not below 4, so the result is
            // Minimum.
            if (score < thresholds[0])
            {
                return new GainRelaxRule { State = GainRelaxRuleState.Maximum };
            }
            else if (score < thresholds[1])
            {
                return new GainRelaxRule { State = GainRelaxRuleState.Medium };
            }
            else if (score < thresholds[2])
            {
                return new GainRelaxRule { State = GainRelaxRuleState.Minimum };
            }
            else
            {
                return new GainRelaxRule { State = GainRelaxRuleState.Off };
            }
        }

        private PersonalizationRule CalculateAssistanceRule(QuestionnaireElement[] q, string id)
        {
            var element = GetQuestionnaireElements(q).SingleOrDefault(p => p.Id.Equals(id));
            if (element == null)
            {
                return null;
            }

            var lookup = answerWeightsLookup.Value.GetAnswerWeights<AssistanceRuleState>();
            var thresholds = this.thresholdsLookup.Value.GetThresholds<AssistanceRuleState>();
            var score = this.GetQuestionnaireScore(element, lookup);
            // Four ascending thresholds split the score into five bands, from NoAssistance for the
            // lowest scores to High for scores at or above the fourth threshold.
            if (score < thresholds[0])
            {
                return new AssistanceRule { State = AssistanceRuleState.NoAssistance };
            }
            else if (score < thresholds[1])
            {
                return new AssistanceRule { State = AssistanceRuleState.VeryLow };
            }
            else if (score < thresholds[2])
            {
                return new AssistanceRule { State = AssistanceRuleState.Low };
            }
            else if (score < thresholds[3])
            {
                return new AssistanceRule { State = AssistanceRuleState.Medium };
            }
            else
            {
                return new AssistanceRule { State = AssistanceRuleState.High };
            }
        }

        /// <summary>
        /// Brightness is chosen by exact equality of the score with particular threshold entries,
        /// not by range, so four entries are needed. A power severity or an age under 18 always
        /// gives Standard.
        /// </summary>
        private BrightnessRule CalculateBrightnessRule(int ageInMonths, string severity, QuestionnaireElement[] questionnaires, string questionnaireId)
        {
            var element = GetQuestionnaireElements(questionnaires).SingleOrDefault(p => p.Id.Equals(questionnaireId));
            if (element == null)
            {
                return null;
            }

            var lookup = this.answerWeightsLookup.Value.GetAnswerWeights<BrightnessRuleState>();
            var thresholds = this.thresholdsLookup.Value.GetThresholds<BrightnessRuleState>();
            var score = GetQuestionnaireScore(element, lookup);
            // Only MildModerate and Undefined allow a non-Standard result. Any other string,
            // including null, blocks both conditions.
            var audiogramReconstructable = IsNonPowerSeverity(severity);
            var ageInYears = ageInMonths / 12;
            var pick = new[] {
                new
                {
                    // Increased applies at ages 18 to 79 when the score equals the third or fourth
                    // threshold, and from 80 only when it equals the fourth. Reduced applies at
                    // ages 18 to 59 when the score equals the first threshold, and from 60 when it
                    // equals the first or second. For example, age 65 with a score equal to the
                    // second threshold gives Reduced, but age 50 with the same score gives
                    // Standard.
                    Condition = audiogramReconstructable &&
                                ((ageInYears >= 18 && ageInYears < 80 && (score == thresholds[2] || score == thresholds[3])) ||
                                 ((ageInYears >= 80 && score == thresholds[3]))),
                    Rule = BrightnessRuleState.PossibleStates.Increased
                },
                new
                {
                    Condition = audiogramReconstructable &&
                                ((ageInYears >= 18 && ageInYears < 60 && score == thresholds[0]) ||
                                 ((ageInYears >= 60 && (score == thresholds[0] || score == thresholds[1])))),
                    Rule = BrightnessRuleState.PossibleStates.Reduced
                },
            }
            .Where(p => p.Condition)
            .Select(q => q.Rule)
            .ToArray();
            // If both conditions match, which can happen when threshold entries coincide, the
            // result falls back to Standard just as it does when neither matches.
            var value = pick.Length switch
            {
                0 => BrightnessRuleState.PossibleStates.Standard,
                1 => pick.Single(),
                _ => BrightnessRuleState.PossibleStates.Standard
            };

            return new BrightnessRule
            {
                Value = new BrightnessRuleState
                {
                    State = value
                }
            };
        }

        /// <summary>
        /// Uses the same age bands and equality tests as brightness, but takes no account of
        /// severity. High and Low replace Increased and Reduced, and VeryHigh is the fallback.
        /// Under 18 the result is always VeryHigh.
        /// </summary>
        private HelpRule CalculateHelpRule(int ageInMonths, QuestionnaireElement[] questionnaires, string questionnaireId)
        {
            var element = GetQuestionnaireElements(questionnaires).SingleOrDefault(p => p.Id.Equals(questionnaireId));
            if (element == null)
            {
                return null;
            }

            var lookup = this.answerWeightsLookup.Value.GetAnswerWeights<HelpRuleState>();
            var thresholds = this.thresholdsLookup.Value.GetThresholds<HelpRuleState>();
            var score = GetQuestionnaireScore(element, lookup);
            var ageInYears = ageInMonths / 12;
            var pick = new[] {
                new
                {
                    Condition = (ageInYears >= 18 && ageInYears < 80 && (score == thresholds[2] || score == thresholds[3])) ||
                                ((ageInYears >= 80 && score == thresholds[3])),
                    Rule = HelpRuleState.PossibleStates.High
                },
                new
                {
                    Condition = (ageInYears >= 18 && ageInYears < 60 && score == thresholds[0]) ||
                                ((ageInYears >= 60 && (score == thresholds[0] || score == thresholds[1]))),
                    Rule = HelpRuleState.PossibleStates.Low
                },
            }
            .Where(p => p.Condition)
            .Select(q => q.Rule)
            .ToArray();
            var value = pick.Length switch
            {
                0 => HelpRuleState.PossibleStates.VeryHigh,
                1 => pick.Single(),
                _ => HelpRuleState.PossibleStates.VeryHigh
            };

            return new HelpRule
            {
                Value = new HelpRuleState
                {
                    State = value
                }
            };
        }

        private SoftGainRule CalculateSoftGainRule(string severity, QuestionnaireElement[] questionnaires, string questionnaireId, BrightnessRuleState.PossibleStates brightnessRuleState)
        {
            var element = GetQuestionnaireElements(questionnaires).SingleOrDefault(p => p.Id.Equals(questionnaireId));
            if (element == null)
            {
                return null;
            }

            var lookup = answerWeightsLookup.Value.GetAnswerWeights<SoftGainRuleState>();
            var audiogramReconstructable = IsNonPowerSeverity(severity);
            // A preference counts as present when the weighted score is above zero. A score of
            // zero or less counts as none.
            var hasAnySubjectivePref = GetQuestionnaireScore(element, lookup) > 0;
            var pick = new[] {
                new
                {
                    // Lowered needs a positive score with Reduced brightness. Raised needs a score
                    // of zero or less with Standard or Increased brightness. Both also require a
                    // non-power severity. Because hasAnySubjectivePref separates the two
                    // conditions, at most one can match.
                    Condition = audiogramReconstructable && hasAnySubjectivePref && brightnessRuleState == BrightnessRuleState.PossibleStates.Reduced,
                    Rule = SoftGainRuleState.PossibleStates.Lowered
                },
                new
                {
                    Condition = audiogramReconstructable && !hasAnySubjectivePref && (brightnessRuleState == BrightnessRuleState.PossibleStates.Standard || brightnessRuleState == BrightnessRuleState.PossibleStates.Increased),
                    Rule = SoftGainRuleState.PossibleStates.Raised
                },
            }
            .Where(p => p.Condition)
            .Select(q => q.Rule)
            .ToArray();
            var value = pick.Length switch
            {
                0 => SoftGainRuleState.PossibleStates.Neutral,
                1 => pick.Single(),
                _ => SoftGainRuleState.PossibleStates.Neutral
            };

            return new SoftGainRule
            {
                Value = new SoftGainRuleState
                {
                    State = value
                }
            };
        }

        /// <summary>
        /// Works in place on every question in the tree, nested elements included, and returns the
        /// same array. Scoring later uses Single on the selected answers, so each unanswered
        /// question is filled here.
        /// </summary>
        private QuestionnaireElement[] CompleteQuestionnaires(QuestionnaireElement[] questionnaires)
        {
            // The default questionnaire is read and deserialized from configuration again on every
            // call.
            var defaultQuestionnaire = GetDefaultQuestionnaire();

            foreach (var question in GetQuestions(questionnaires))
            {
                if (!question.Answers.Any(p => p.IsSelected))
                {
                    // The default is the first answer of the question with the same id in the
                    // Defaults questionnaire. Single throws if Defaults lacks that question, or if
                    // the client's question has no answer with that id.
                    Answer defaultAnswer = defaultQuestionnaire.Questions.Single(p => p.Id.Equals(question.Id)).Answers.First();
                    question.Answers.Single(p => p.Id.Equals(defaultAnswer.Id)).IsSelected = true;
                }
            }

            return questionnaires;
        }

        /// <summary>
        /// Only the element's own Questions are scored, not its nested Elements. For example, two
        /// questions whose selected answers weigh 2 and 1 give a score of 3.
        /// </summary>
        private int GetQuestionnaireScore(QuestionnaireElement questionnaire, IDictionary<string, int> answerWeights)
        {
            var score = 0;
            foreach (var question in questionnaire.Questions)
            {
                // Exactly one answer must be selected, or Single throws. A selected answer id
                // missing from the weights dictionary makes the indexer throw
                // KeyNotFoundException.
                var selectedAnswer = question.Answers.Single(p => p.IsSelected);
                score += answerWeights[selectedAnswer.Id];
            }

            return score;
        }

        private QuestionnaireElement GetDefaultQuestionnaire()
        {
            // Exactly one QuestionnaireElement with Id "Defaults" must exist in the Questionnaires
            // configuration document, or Single throws.
            var defaultConfig = componentConfiguration.Value.GetConfigurationDocument("PersonalizationEngine", "Questionnaires")
                .Descendants("QuestionnaireElement").Single(x => x.Attribute("Id").Value == "Defaults");
            var xmlSerializer = new XmlSerializer(typeof(QuestionnaireElement));

            return (QuestionnaireElement)xmlSerializer.Deserialize(defaultConfig.CreateReader());
        }

        /// <summary>
        /// Walks the tree depth-first with an explicit stack instead of recursion. Top-level items
        /// and children are visited last-to-first, because the stack reverses push order. Null
        /// items are skipped. The walk is lazy and runs again each time the result is enumerated.
        /// </summary>
        private static IEnumerable<QuestionnaireElement> GetQuestionnaireElements(QuestionnaireElement[] questionnaires)
        {
            var stack = new Stack<QuestionnaireElement>();
            if (questionnaires != null)
            {
                foreach (var questionnaire in questionnaires)
                {
                    stack.Push(questionnaire);
                }
            }

            while (stack.Count > 0)
            {
                var item = stack.Pop();
                if (item != null)
                {
                    if (item.Elements != null)
                    {
                        foreach (var subItem in item.Elements)
                        {
                            // Children are pushed before the parent is yielded, so each parent is
                            // yielded before any of its children are visited.
                            stack.Push(subItem);
                        }
                    }

                    yield return item;
                }
            }
        }

        /// <summary>
        /// Flattens the questions of every non-null element in the tree; elements with null
        /// Questions add nothing.
        /// </summary>
        private static IEnumerable<Question> GetQuestions(QuestionnaireElement[] questionnaires)
        {
            return GetQuestionnaireElements(questionnaires)
                    .Where(element => element.Questions != null)
                    .SelectMany(element => element.Questions);
        }

        /// <summary>
        /// Unlike GetQuestionnaires, this reads sessionData.ClientData.ClinicalPatient without null
        /// checks, so the session must carry client data.
        /// </summary>
        private string[] GetClientSpecificQuestionnaireIds(SessionData sessionData)
        {
            var patient = sessionData.ClientData.ClinicalPatient;
            var severity = this.audiogramProcessingEngine.Value.GetSeverity(patient.ToClinicalPatientData(), sessionData.InstrumentSelection);

            return this.GetQuestionnaireIds(patient.AgeInMonths, patient.Experience, severity);
        }

        /// <summary>
        /// True only for MildModerate and Undefined. Every other value, including null, is treated
        /// as a power severity.
        /// </summary>
        private static bool IsNonPowerSeverity(string severity)
        {
            return SeverityMildModerate == severity || SeverityUndefined == severity;
        }
    }
}
