/*
 * Builds one locator set per trimmer kind for the session's active program. It reads
 * priority-ranked locator templates from a lazily loaded configuration document and checks each
 * formatted locator against the trimmer engine. ResolveTrimmerLocators creates a fresh cache for
 * each call and calls GetPriorityTrimmerConfigurations once for each of the twelve trimmer element
 * names. That method walks priorities 1 to 3 through GetLocators, QueryTrimmerLocator and
 * GetActionInfo, and it returns the first priority whose every template resolves. The cache is
 * shared by all twelve kinds in one call, so each distinct locator string reaches the engine at
 * most once per call.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.ComponentConfiguration;

    /// <summary>
    /// Class defining a TrimmerLocator service.
    /// </summary>
    [Export(typeof(ITrimmerLocatorService), IsSingleton = true)]
    internal class TrimmerLocatorService : ITrimmerLocatorService
    {
        /// <summary>
        /// Each name must equal the Name attribute of a parent element in the configuration
        /// document. GetLocators and GetActionInfo compare these names as exact strings, so a
        /// mismatch leaves that trimmer with no templates and no trimmer set.
        /// </summary>
        private const string NoiseSuppressionAndTransitionElementName = "NoiseSuppressionAndTransition";
        private const string NoiseSuppressionComplexAndTransitionElementName = "NoiseSuppressionComplexAndTransition";
        private const string NoiseSuppressionComplexAndTargetLossElementName = "NoiseSuppressionComplexAndTargetLoss";
        private const string NoiseSuppressionAndOmniDirectionalityElementName = "NoiseSuppressionAndOmniDirectionality";
        private const string NoiseSuppressionSimpleAndTargetLossElementName = "NoiseSuppressionSimpleAndTargetLoss";
        private const string NoiseSuppressionComplexTransitionAndTargetLossElementName = "NoiseSuppressionComplexTransitionAndTargetLoss";
        private const string NsComplexTrimmerElementName = "NoiseSuppressionComplex";
        private const string NsSimpleTrimmerElementName = "NoiseSuppressionSimple";
        private const string NoiseSuppressionSimpleAndComplexElementName = "NoiseSuppressionSimpleAndComplex";
        private const string GainTrimmerElementName = "Gain";
        private const string MpoTrimmerElementName = "Mpo";
        private const string TnrTrimmerElementName = "TransientNoiseReduction";
        /// <summary>
        /// Component and document names passed to the configuration query. The "Configuration"
        /// document of this component holds the trimmer sets and locator templates read below.
        /// </summary>
        private const string ComponentName = "FineTuningAssistantManager";
        private const string DocumentName = "Configuration";
        private readonly ITrimmerEngine trimmerEngine;
        private readonly Lazy<XElement> trimmerConfigDoc;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrimmerLocatorService"/> class.
        /// </summary>
        /// <param name="trimmerEngine">The trimmer engine.</param>
        /// <param name="componentConfiguration">The component config.</param>
        [ImportingConstructor]
        internal TrimmerLocatorService(ITrimmerEngine trimmerEngine, IQueryComponentConfiguration componentConfiguration)
        {
            this.trimmerEngine = trimmerEngine;
            // The constructor never touches configuration. The first method that reads
            // trimmerConfigDoc loads the document, and the same XElement is reused for the rest of
            // the instance's life.
            this.trimmerConfigDoc = new Lazy<XElement>(() => componentConfiguration.GetConfigurationDocument(ComponentName, DocumentName));
        }

        /// <summary>
        /// Resolves the TrimmerLocators for the given sessionData.
        /// </summary>
        /// <param name="sessionData">Given sessionData from the algorithm engine.</param>
        /// <returns>Returns the TrimmerLocators available for the mapped FittingTarget.</returns>
        public TrimmerLocators ResolveTrimmerLocators(SessionData sessionData)
        {
            // The cache lives only for this call, so engine results never carry over between
            // sessions. Within the call, trimmer kinds whose templates format to the same locator
            // reuse one engine result.
            IDictionary<string, TrimmerLocator[]> locatorCache = new Dictionary<string, TrimmerLocator[]>();

            var trimmerParameter = new TrimmerParameter(sessionData);

            // The program's locator name is passed to string.Format for every template, so one
            // configuration can yield different locators for each active program.
            var currentProgram = sessionData.FittingControlState.ActiveProgram.ToProgramSlot();

            // A property is null only when its trimmer has no priority that fully resolves and
            // also has no priority 1 trimmer set.
            return new TrimmerLocators
            {
                GainTrimmerLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, GainTrimmerElementName, currentProgram),
                MpoTrimmerLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, MpoTrimmerElementName, currentProgram),
                TransientNoiseReductionTrimmerLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, TnrTrimmerElementName, currentProgram),
                NoiseSuppressionComplexTransitionAndTargetLossLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, NoiseSuppressionComplexTransitionAndTargetLossElementName, currentProgram),
                NoiseSuppressionAndOmniDirectionalityLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, NoiseSuppressionAndOmniDirectionalityElementName, currentProgram),
                NoiseSuppressionComplexAndTransitionLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, NoiseSuppressionComplexAndTransitionElementName, currentProgram),
                NoiseSuppressionComplexAndTargetLossLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, NoiseSuppressionComplexAndTargetLossElementName, currentProgram),
                NoiseSuppressionComplexLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, NsComplexTrimmerElementName, currentProgram),
                NoiseSuppressionSimpleLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, NsSimpleTrimmerElementName, currentProgram),
                NoiseSuppressionSimpleAndComplexLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, NoiseSuppressionSimpleAndComplexElementName, currentProgram),
                NoiseSuppressionAndTransitionLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, NoiseSuppressionAndTransitionElementName, currentProgram),
                NoiseSuppressionSimpleAndTargetLossLocators = this.GetPriorityTrimmerConfigurations(trimmerParameter, locatorCache, NoiseSuppressionSimpleAndTargetLossElementName, currentProgram),
            };
        }

        /// <summary>
        /// DescendantsAndSelf yields the root element first, so this reads the root's
        /// FittingSoftwareModel attribute. The result is null when the attribute is absent.
        /// </summary>
        public string GetConfigurationModel() => this.trimmerConfigDoc.Value.DescendantsAndSelf().First().Attribute("FittingSoftwareModel")?.Value;

        /// <summary>
        /// Returns the first priority, from 1 to 3, whose templates all find at least one engine
        /// locator and which has a trimmer set entry. If no priority qualifies, it returns a set
        /// holding only the priority 1 validation data, with no locators, alias, priority or
        /// unavailable indices. It returns null when even priority 1 has no trimmer set.
        /// </summary>
        private FineTuningAssistantTrimmerLocatorSet GetPriorityTrimmerConfigurations(TrimmerParameter trimmerParameter, IDictionary<string, TrimmerLocator[]> locatorCache, string trimmerName, ProgramSlot program)
        {
            // This list is shared across priorities, so indices that failed at an earlier priority
            // also appear on the set returned by a later one. The Contains check keeps each index
            // only once.
            var unavailableIndices = new List<int>();

            for (var priorityIndex = 1; priorityIndex <= 3; priorityIndex++)
            {
                var formattedLocators = this.GetLocators(priorityIndex, trimmerName).ToArray();
                if (!formattedLocators.Any())
                {
                    continue;
                }

                var collection = new List<ActionLocators>();
                // This flag is an AND over the templates seen so far. Once one template finds
                // nothing, every later template in the same priority also has its index recorded.
                // For example, indices 1 and 2, where only index 1 finds nothing, record both 1
                // and 2.
                var trimmerLocatorFound = true;
                foreach (var formattedLocator in formattedLocators)
                {
                    var locator = string.Format(formattedLocator.Item2, program.ToLocatorName());
                    var trimmerLocators = this.QueryTrimmerLocator(trimmerParameter, locatorCache, locator);
                    trimmerLocatorFound &= trimmerLocators.Any();

                    if (!trimmerLocatorFound && !unavailableIndices.Contains(formattedLocator.Item1))
                    {
                        unavailableIndices.Add(formattedLocator.Item1);
                    }

                    // An ActionLocators is created even for a template that found nothing, but the
                    // collection is used only if the whole priority succeeds.
                    collection.Add(new ActionLocators(formattedLocator, trimmerLocators));
                }

                // A priority with any failed template is abandoned, and the indices recorded for
                // it are kept for the next priority.
                if (!trimmerLocatorFound || !collection.Any())
                {
                    continue;
                }

                // Resolved templates are not enough on their own: the priority also needs a
                // trimmer set entry with matching Priority and parent Name, or else the next
                // priority is tried.
                var actionInfo = this.GetActionInfo(priorityIndex, trimmerName);

                if (actionInfo == null)
                {
                    continue;
                }

                // TypeToValidate is looked up by name in this assembly and namespace, and
                // Assembly.GetType returns null when no type of that name exists. Priority is
                // stored as the text "1", "2" or "3".
                return new FineTuningAssistantTrimmerLocatorSet
                {
                    UnavailableTrimmerIndices = unavailableIndices,
                    TrimmerAlias = actionInfo.Value.Alias,
                    TrimmerLocator = !collection.Any() ? null : collection,
                    Priority = priorityIndex.ToString(),
                    ValidationRule = actionInfo.Value.ValidationRule,
                    ValidateActionType = actionInfo.Value.ValidateActionType,
                    TypeToValidate = typeof(TrimmerLocatorService).Assembly.GetType(typeof(TrimmerLocatorService).Namespace + "." + actionInfo.Value.ValidateActionType),
                };
            }

            // This fallback keeps the validation rule and type available even though no locators
            // were found.
            var validationInfo = this.GetActionInfo(1, trimmerName);

            return validationInfo == null
                ? null
                : new FineTuningAssistantTrimmerLocatorSet
                {
                    ValidationRule = validationInfo.Value.ValidationRule,
                    ValidateActionType = validationInfo.Value.ValidateActionType,
                    TypeToValidate = typeof(TrimmerLocatorService).Assembly.GetType(typeof(TrimmerLocatorService).Namespace + "." + validationInfo.Value.ValidateActionType),
                };
        }

        private TrimmerLocator[] QueryTrimmerLocator(TrimmerParameter trimmerParameter, IDictionary<string, TrimmerLocator[]> locatorCache, string formattedLocator)
        {
            // Results are cached whatever the engine returns, including empty arrays, so a locator
            // that found nothing is not queried again during this call.
            if (!locatorCache.TryGetValue(formattedLocator, out var trimmerLocators))
            {
                // The engine receives one locator at a time so that each result can be cached
                // under its own string.
                trimmerLocators = this.trimmerEngine.QueryTrimmerLocator(trimmerParameter, new[] { formattedLocator });
                locatorCache[formattedLocator] = trimmerLocators;
            }

            return trimmerLocators;
        }

        private (string ValidateActionType, string Alias, string ValidationRule)? GetActionInfo(int priorityIndex, string actionName)
        {
            // Selects FineTuningAssistantTrimmerSet elements by their Priority attribute and their
            // parent's Name. Alias and ValidationRule are read from that parent, and
            // ValidationRule defaults to "Any" when the parent lacks the attribute.
            var actionInfo = this.trimmerConfigDoc.Value.Descendants("FineTuningAssistantTrimmerSet")
                .Where(e => e.Attribute("Priority")?.Value == priorityIndex.ToString() && e.Parent?.Attribute("Name")?.Value == actionName)
                .Select(e => new
                {
                    ValidateActionType = e.Attribute("ValidateActionType")?.Value,
                    Alias = e.Parent.Attribute("Alias")?.Value,
                    ValidationRule = e.Parent.Attributes("ValidationRule").Any() ? e.Parent.Attribute("ValidationRule")?.Value : "Any",
                });

            if (!actionInfo.Any())
            {
                return null;
            }

            // The deferred query runs once for Any and again here. Single throws if more than one
            // trimmer set matches the same priority and name, so the configuration may hold at
            // most one per priority per trimmer.
            var action = actionInfo.Single();

            return (action.ValidateActionType, action.Alias, action.ValidationRule);
        }

        private IEnumerable<(int Index, string Locator, string ActionType)> GetLocators(int priorityIndex, string actionName)
        {
            // Matches LocatorTemplate elements whose parent has the requested Priority and whose
            // grandparent has the trimmer Name. They are ordered by TrimmerIndex, with a missing
            // index counting as 0, so indices 2, none and 1 come out as 0, 1, 2. A non-numeric
            // TrimmerIndex makes int.Parse throw, and a missing ActionType becomes an empty
            // string.
            var locatorInfo = this.trimmerConfigDoc.Value.Descendants("LocatorTemplate")
                .Where(e => e.Parent?.Attribute("Priority")?.Value == priorityIndex.ToString() && e.Parent.Parent?.Attribute("Name")?.Value == actionName)
                .OrderBy(e =>
                {
                    if (!e.Attributes("TrimmerIndex").Any())
                    {
                        return 0;
                    }

                    return int.Parse(e.Attribute("TrimmerIndex")?.Value ?? "0");
                }).Select(e => new
                {
                    Index = e.Attributes("TrimmerIndex").Any() ? int.Parse(e.Attribute("TrimmerIndex")?.Value ?? "0") : 0,
                    Locator = e.Value,
                    ActionType = e.Attributes("ActionType").Any() ? e.Attribute("ActionType")?.Value : string.Empty,
                });

            // Templates with empty text are dropped after ordering. The sequence is lazy, and it
            // is walked again on each enumeration.
            foreach (var locator in locatorInfo.Where(l => !string.IsNullOrEmpty(l.Locator)))
            {
                yield return (locator.Index, locator.Locator, locator.ActionType);
            }
        }
    }
}
