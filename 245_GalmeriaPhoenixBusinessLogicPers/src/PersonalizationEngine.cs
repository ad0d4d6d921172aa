/*
 * Routes personalization requests to one of two lazily resolved engines, chosen by the patient's
 * selected personalization method. It also supplies two lookups that read answer weights and
 * sorted thresholds from component configuration XML. The engine wraps each routed questionnaire
 * or rule call in a performance sensor named after the calling member. The lookups build their
 * dictionaries on the first request and key them by the name of the generic rule-state type.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using System.Linq;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.PersonalizationEngine
{
    [Export(typeof(IPersonalizationEngine), IsSingleton = true)]
    public class PersonalizationEngine : IPersonalizationEngine, ILoggable
    {
        /// <summary>
        /// Lazy wrappers defer resolving each engine until a call first needs it, so a session that
        /// only uses one method never builds the other engine.
        /// </summary>
        private readonly Lazy<QuestionnairesEngine> questionnairesEngine;
        private readonly Lazy<IAudibleContrastThresholdEngine> audibleContrastThresholdEngine;

        [ImportingConstructor]
        public PersonalizationEngine(Lazy<QuestionnairesEngine> questionnairesEngine, Lazy<IAudibleContrastThresholdEngine> audibleContrastThresholdEngine,
            [Instance(IsOptional = true)] ILogging<PersonalizationEngine> logging = null)
        {
            this.questionnairesEngine = questionnairesEngine;
            this.audibleContrastThresholdEngine = audibleContrastThresholdEngine;
            this.Logging = logging;
        }

        public ILogging Logging { get; private set; }

        /// <summary>
        /// The audiogram-and-fitting-details method goes to the audible contrast threshold engine,
        /// and every other method value falls through to the questionnaire engine; clientData and
        /// its ClinicalPatient are dereferenced directly here, so both must be non-null.
        /// </summary>
        PersonalizationRule[] IPersonalizationEngine.GetPersonalizationRules(ClientData clientData, Sideable<InstrumentSelectionData> instruments)
        {
            using (PerformanceSensor())
            {
                if (clientData.ClinicalPatient.SelectedPersonalizationMethod == PersonalizationMethod.AudiogramAndFittingDetails)
                {
                    return this.audibleContrastThresholdEngine.Value.GetPersonalizationRules(clientData, instruments);
                }
                return this.questionnairesEngine.Value.GetPersonalizationRules(clientData, instruments);
            }
        }

        string[] IPersonalizationEngine.GetQuestionnaireIds(int ageInMonths, Sideable<ClientExperience> experience, string severity)
        {
            using (PerformanceSensor())
            {
                return this.questionnairesEngine.Value.GetQuestionnaireIds(ageInMonths, experience, severity);
            }
        }

        public QuestionnaireElement[] GetQuestionnaires(SessionData sessionData)
        {
            using (PerformanceSensor())
            {
                return this.questionnairesEngine.Value.GetQuestionnaires(sessionData);
            }
        }

        public bool IsPersonalizationDone(SessionData sessionData)
        {
            // When ClientData or ClinicalPatient is null, the null-conditional comparison is
            // false, so the decision falls back to the questionnaire answer check.
            if(sessionData.ClientData?.ClinicalPatient?.SelectedPersonalizationMethod == PersonalizationMethod.AudiogramAndFittingDetails)
            {
                return this.audibleContrastThresholdEngine.Value.CanCalculateRules(sessionData.ClientData, sessionData.InstrumentSelection);
            }
            return QuestionnaireHasAnyAnswers(sessionData);
        }

        private bool QuestionnaireHasAnyAnswers(SessionData sessionData)
        {
            // Single throws unless exactly one questionnaire comes back; the result is true as
            // soon as any answer of any question is selected, and false if none are.
            return this.GetQuestionnaires(sessionData).Single().Questions.SelectMany(q => q.Answers).Any(a => a.IsSelected);
        }

        /// <summary>
        /// CallerMemberName fills callerName with the public method's name, for example
        /// "GetQuestionnaires", so each sensor is labeled per operation.
        /// </summary>
        private IPerformanceSensor PerformanceSensor([System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            return this.Log().CreatePerformanceSensor("PersonalizationEngine", callerName);
        }
    }

    [Export(typeof(IAnswerWeightsLookup))]
    public class AnswerWeightsLookup : IAnswerWeightsLookup
    {
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        private IDictionary<string, Dictionary<string, int>> answerWeightsDictionary;

        [ImportingConstructor]
        public AnswerWeightsLookup(Lazy<IQueryComponentConfiguration> componentConfiguration)
        {
            this.componentConfiguration = componentConfiguration;
        }

        public IDictionary<string, int> GetAnswerWeights<TRuleState>()
        {
            // The XML is parsed on the first call only, and the dictionary is reused for every
            // later rule-state type.
            if (this.answerWeightsDictionary == null)
            {
                LoadAnswerWeightsFromXml();
            }
            // The key is the short type name, so a rule state type named X reads the group whose
            // Id is "X"; a missing group throws KeyNotFoundException.
            return this.answerWeightsDictionary[typeof(TRuleState).Name];
        }

        private void LoadAnswerWeightsFromXml()
        {
            // Each AnswerWeights element becomes an entry keyed by its Id, mapping every
            // descendant AnswerWeight Id to its parsed Weight; duplicate Ids make ToDictionary
            // throw ArgumentException, and a non-integer Weight throws FormatException.
            var result = componentConfiguration.Value.GetConfigurationDocument("PersonalizationEngine", "AnswerWeights")
                .Descendants("AnswerWeights")
                .ToDictionary(k => k.Attribute("Id").Value, v => v.Descendants("AnswerWeight")
                .ToDictionary(k => k.Attribute("Id").Value, v1 => Int32.Parse(v1.Attribute("Weight").Value)));
            this.answerWeightsDictionary = result;
        }
    }

    [Export(typeof(IThresholdsLookup))]
    public class ThresholdsLookup : IThresholdsLookup
    {
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        private IDictionary<string, int[]> thresholdsDictionary;

        [ImportingConstructor]
        public ThresholdsLookup(Lazy<IQueryComponentConfiguration> componentConfiguration)
        {
            this.componentConfiguration = componentConfiguration;
        }

        public int[] GetThresholds<TRuleState>()
        {
            if (this.thresholdsDictionary == null)
            {
                LoadThresholdsFromXml();
            }
            // Lookup by short type name works as for answer weights and throws
            // KeyNotFoundException for an unknown group.
            return this.thresholdsDictionary[typeof(TRuleState).Name];
        }

        private void LoadThresholdsFromXml()
        {
            // Values are sorted ascending whatever their order in the XML, so thresholds listed as
            // 40, 10, 25 are returned as [10, 25, 40].
            var result = componentConfiguration.Value.GetConfigurationDocument("PersonalizationEngine", "Thresholds")
                .Descendants("Thresholds")
                .ToDictionary(k => k.Attribute("Id").Value, v => v.Descendants("Threshold")
                .Select(x => Int32.Parse(x.Attribute("Value").Value))
                .OrderBy(i => i).ToArray());
            this.thresholdsDictionary = result;
        }
    }
}
