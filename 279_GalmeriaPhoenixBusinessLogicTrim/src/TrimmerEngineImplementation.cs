/*
 * Answers trimmer queries and applies trimmer actions for a hearing-instrument fitting by
 * combining three injected services: a per-parameter configuration facade that resolves query
 * strings and definitions to locators, a state accessor that turns locators into trimmer values,
 * and an action executor. Query results feed GetTrimmers, and comparing the two lists is how
 * unresolvable locators are found. Actions run one after another, and their reported changes are
 * merged into one deduplicated result. SynchronizeTrimmers copies production register values from
 * a source side onto the paired register of the opposite side.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ActionExecute;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.PossiblyInvalidTrimmersConfig;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerAccess;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// One shared instance serves every caller; it holds no mutable state besides the Logging
    /// property, which is set once in the constructor.
    /// </summary>
    [Export(typeof(ITrimmerEngine), IsSingleton = true)]
    public class TrimmerEngineImplementation : ITrimmerEngine, ILoggable
    {
        public ILogging Logging { get; private set; }

        private readonly ITrimmerActionExecutor actionExecutor;
        private readonly IConfigurationFacadeFactory configurationFacadeFactory;
        private readonly IQueryComponentConfiguration componentConfiguration;
        private readonly ITrimmerStateAccessor trimmerStateAccessor;

        [ImportingConstructor]
        internal TrimmerEngineImplementation(
            ITrimmerActionExecutor actionExecutor,
            IConfigurationFacadeFactory configurationFacadeFactory,
            ITrimmerStateAccessor trimmerStateAccessor,
            [Instance(IsOptional = true)] IQueryComponentConfiguration componentConfiguration = null,
            [Instance(IsOptional = true)] ILogging<TrimmerEngineImplementation> logging = null)
        {
            Logging = logging;
            this.actionExecutor = actionExecutor;
            this.configurationFacadeFactory = configurationFacadeFactory;
            this.trimmerStateAccessor = trimmerStateAccessor;
            this.componentConfiguration = componentConfiguration;
        }

        /// <summary>
        /// Each query string is resolved in turn and the results are appended in query order with
        /// duplicates kept, so an empty query array yields an empty result.
        /// </summary>
        public TrimmerLocator[] QueryTrimmerLocator(TrimmerParameter trimmerParameter, string[] query)
        {
            var trimmersFromProgramQuery = new List<TrimmerLocator>();
            var configurationFacade = configurationFacadeFactory.GetConfigurationFacade(trimmerParameter);

            foreach (string queryString in query)
            {
                IEnumerable<TrimmerLocator> locators = configurationFacade.GetTrimmerLocators(queryString,
                    trimmerParameter.HISystemConfiguration);
                trimmersFromProgramQuery.AddRange(locators);
            }

            return trimmersFromProgramQuery.ToArray();
        }

        public TrimmerLocator[] GetInvalidTrimmerLocators(TrimmerParameter trimmerParameter)
        {
            // Without a component configuration there is no list of suspect queries, so nothing is
            // reported as invalid.
            if (componentConfiguration == null)
            {
                return [];
            }

            // Reads the TrimmerEngine/PossiblyInvalidTrimmers configuration document as a string
            // and deserializes it with XmlSerializer.
            PossiblyInvalidTrimmersConfig.TrimmerQueries possiblyInvalidTrimmerQueries = Serialization.FromXmlString<TrimmerQueries>(
                componentConfiguration.GetConfigurationDocument(
                    "TrimmerEngine",
                    "PossiblyInvalidTrimmers").ToString(),
                new SerializationOptions { UseXmlSerializer = true });

            // A document without a Queries element means there is nothing to check.
            if (possiblyInvalidTrimmerQueries.Queries == null)
            {
                return [];
            }

            TrimmerLocator[] allTrimmerLocators =
                QueryTrimmerLocator(trimmerParameter, possiblyInvalidTrimmerQueries.Queries);
            Trimmer[] allTrimmers = GetTrimmers(trimmerParameter, allTrimmerLocators);

            // A locator counts as invalid when no returned trimmer has it as its Locator, compared
            // with !=; for example, if the queries yield A, B and C and states come back only for
            // A and C, the result is [B].
            TrimmerLocator[] invalidTrimmerLocators = allTrimmerLocators
                .Where(locator => allTrimmers.All(trimmer => trimmer.Locator != locator))
                .ToArray();

            return invalidTrimmerLocators;
        }


        public Trimmer[] GetTrimmers(TrimmerParameter trimmerParameter, TrimmerLocator[] trimmerLocator)
        {
            // The state sequence is materialized once so that it is enumerated only a single time;
            // the result has one entry per state, in the accessor's order.
            TrimmerState[] trimmerStates = trimmerStateAccessor.GetTrimmerStates(trimmerParameter, trimmerLocator).ToArray();

            IEnumerable<Trimmer> trimmers = trimmerStates.Select(state => state.TrimmerValue);
            return trimmers.ToArray();
        }

        public MatrixTrimmer[] GetMatrixTrimmers(TrimmerParameter trimmerParameter, TrimmerLocator[] trimmerLocator)
        {
            // Same lookup as GetTrimmers, but it projects each state's matrix value instead of its
            // scalar trimmer value.
            TrimmerState[] trimmerStates = trimmerStateAccessor.GetTrimmerStates(trimmerParameter, trimmerLocator).ToArray();

            IEnumerable<MatrixTrimmer> trimmers = trimmerStates.Select(state => state.MatrixTrimmerValue);
            return trimmers.ToArray();
        }

        /// <summary>
        /// The matrix trimmers together with the trimmer properties of type <typeparamref name="T"/>
        /// their states hold (null where a state holds none of that type).
        /// </summary>
        public MatrixTrimmer<T>[] GetMatrixTrimmers<T>(TrimmerParameter trimmerParameter, TrimmerLocator[] trimmerLocator)
            where T : TrimmerPropertiesBase
        {
            TrimmerState[] trimmerStates = trimmerStateAccessor.GetTrimmerStates(trimmerParameter, trimmerLocator).ToArray();

            return trimmerStates
                .Select(state => state.MatrixTrimmerValue == null
                    ? null
                    : new MatrixTrimmer<T>(state.MatrixTrimmerValue) { TrimmerProperties = state.TrimmerProperty as T })
                .ToArray();
        }

        /// <summary>
        /// Actions run strictly in array order, and each sees the effects of the ones before it,
        /// because the executor is called one action at a time before the results are merged.
        /// </summary>
        public TrimmerActionResult Execute(TrimmerParameter trimmerParameter, TrimmerAction[] actions)
        {
            List<ExecuteActionReturnValues> actionResults = new List<ExecuteActionReturnValues>();

            foreach (TrimmerAction action in actions)
            {
                var actionResult = actionExecutor.ExecuteAction(action, trimmerParameter);
                actionResults.Add(actionResult);
            }

            return GetTrimmerActionResult(trimmerParameter, actionResults);
        }

        public TrimmerActionResult Execute(TrimmerParameter trimmerParameter, MatrixTrimmerAction[] actions)
        {
            List<ExecuteActionReturnValues> actionResults = new List<ExecuteActionReturnValues>();

            foreach (MatrixTrimmerAction action in actions)
            {
                var actionResult = actionExecutor.ExecuteAction(action, trimmerParameter);
                actionResults.Add(actionResult);
            }

            return GetTrimmerActionResult(trimmerParameter, actionResults);
        }

        public TrimmerMetaData[] GetTrimmerMetaData(TrimmerParameter trimmerParameter, TrimmerLocator[] locators)
        {
            IConfigurationFacade config = configurationFacadeFactory.GetConfigurationFacade(trimmerParameter);
            // Each locator's definition may carry several metadata entries; SelectMany flattens
            // them into one array, in locator order.
            return locators.SelectMany(locator =>
            {
                var trimmerDefinition = config.GetTrimmerDefinition(locator);
                return trimmerDefinition.Metadata;
            }).ToArray();
        }

        public void SynchronizeTrimmers(TrimmerParameter trimmerParameter, TrimmerLocator[] trimmerLocator,
            StrictSide source)
        {
            // Only valid locators that are not already on the source side are synchronized, since
            // the source side's values are what get copied.
            var trimmersToSync = trimmerLocator.Where(p => p.IsValid()).Where(p => p.Side != source);
            IConfigurationFacade configurationFacade = configurationFacadeFactory.GetConfigurationFacade(trimmerParameter);
            var systemProdRegs = trimmerParameter.HISystemConfiguration;
            foreach (var trimmerLocaotr in trimmersToSync)
            {
                var trimmerDefinition = configurationFacade.GetTrimmerDefinition(trimmerLocaotr);
                var locators = trimmerDefinition.GetProdRegsLocators(trimmerLocaotr, systemProdRegs);
                var selectedRegs = ProdRegsUtil.SelectProdRegs(systemProdRegs, locators);
                // Registers are consumed in pairs: each pass takes the first remaining register,
                // finds its partner on the other side and removes both, so the loop ends once the
                // list is empty.
                while (selectedRegs.Count != 0)
                {
                    var prodReg = selectedRegs.First();
                    // Side?.Flip() gives the opposite side, and a null Side stays null.
                    var secondLocator = prodReg.Locator.CloneWithSide(prodReg.Locator.Side?.Flip());
                    var secondProdRegs =
                        selectedRegs.SingleOrDefault(p => p.Equals(ProdRegsUtil.Find(systemProdRegs, secondLocator)));

                    // The two registers are ordered by side: if the partner lies on the source
                    // side, the partner supplies the value and prodReg receives it; otherwise
                    // prodReg supplies it.
                    var sourceProdRegs = secondLocator.Side == source ? secondProdRegs : prodReg;
                    var destinationProdRegs = secondLocator.Side == source ? prodReg : secondProdRegs;
                    // When prodReg is the source but its partner is not among the selected
                    // registers, there is nothing to write to, so only prodReg is dropped.
                    if (destinationProdRegs == null)
                    {
                        selectedRegs.Remove(prodReg);
                        continue;
                    }
                    // Wrapping the source in an array lets OfType pick the single overload that
                    // matches its runtime type; a null source is filtered out, so nothing is
                    // copied in that case.
                    var values = new[] { sourceProdRegs };
                    values.OfType<DoubleProdRegs>().ForEach(src => { CopyProdRegsValue(src, destinationProdRegs); });
                    values.OfType<MatrixDoubleProdRegs>()
                        .ForEach(src => { CopyProdRegsValue(src, destinationProdRegs); });
                    values.OfType<VectorDoubleProdRegs>().ForEach(src =>
                        CopyProdRegsValue(src, destinationProdRegs));
                    values.OfType<StringProdRegs>().ForEach(src => CopyProdRegsValue(src, destinationProdRegs));
                    selectedRegs.Remove(prodReg);
                    // Remove with a null partner simply finds nothing to remove.
                    selectedRegs.Remove(secondProdRegs);
                }
            }
        }

        private static TrimmerActionResult GetTrimmerActionResult(TrimmerParameter trimmerParameter,
            IReadOnlyCollection<ExecuteActionReturnValues> actionResults)
        {
            // A trimmer modified by several actions is reported only once.
            var trimmersToUpdate =
                new HashSet<TrimmerLocator>(actionResults.SelectMany(item => item.ModifiedTrimmers));
            Sideable<HashSet<ResponseCurveScope>> curvesToUpdate = new Sideable<HashSet<ResponseCurveScope>>()
            {
                Left = new HashSet<ResponseCurveScope>(), Right = new HashSet<ResponseCurveScope>()
            };

            foreach (StrictSide side in curvesToUpdate.StrictSides())
            {
                // For each strict side the Sideable yields, the initially empty set is replaced by
                // the union of the curves every action reports for that side.
                curvesToUpdate.Assign(side, [..actionResults.SelectMany(item => item.ModifiedCurves.Value(side))]);
            }

            var ret = new TrimmerActionResult
            {
                HISystemConfiguration = trimmerParameter.HISystemConfiguration,
                ModifiedTrimmers = trimmersToUpdate.ToArray(),
                ModifiedCurves = new Sideable<ResponseCurveScope[]>()
            };

            foreach (StrictSide side in curvesToUpdate.StrictSides())
            {
                HashSet<ResponseCurveScope> responseCurveScopes = curvesToUpdate.Value(side);
                // A side with no modified curves is left unassigned in the result rather than
                // given an empty array.
                if (responseCurveScopes.Any())
                {
                    ret.ModifiedCurves.Assign(side, responseCurveScopes.ToArray());
                }
            }

            return ret;
        }

        /// <summary>
        /// The destination is cast to the source's concrete type, so the pair must hold matching
        /// register kinds; a mismatch would make the cast throw.
        /// </summary>
        private static void CopyProdRegsValue(DoubleProdRegs sourceProdRegs, ProdRegsValue destinationProdRegs)
        {
            ((DoubleProdRegs)destinationProdRegs).Value = sourceProdRegs.Value;
        }

        /// <summary>
        /// The destination gets the result of Copy() rather than the source's Value object itself.
        /// </summary>
        private static void CopyProdRegsValue(MatrixDoubleProdRegs sourceProdRegs, ProdRegsValue destinationProdRegs)
        {
            ((MatrixDoubleProdRegs)destinationProdRegs).Value = sourceProdRegs.Value.Copy();
        }

        private static void CopyProdRegsValue(VectorDoubleProdRegs sourceProdRegs, ProdRegsValue destinationProdRegs)
        {
            ((VectorDoubleProdRegs)destinationProdRegs).Value = sourceProdRegs.Value.Copy();
        }

        private static void CopyProdRegsValue(StringProdRegs sourceProdRegs, ProdRegsValue destinationProdRegs)
        {
            ((StringProdRegs)destinationProdRegs).Value = sourceProdRegs.Value;
        }
    }
}
