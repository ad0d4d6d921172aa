/*
 * Builds transformer lists from the TransferSettings configuration files each time one is
 * requested. GetConfiguration reads every trimmer action through the configuration reader. Each
 * action's Item type decides which lists receive it, and its ActionType decides the transformer.
 * Direct gives a new DirectTransformer over the covered trimmer paths, and Explicit resolves one
 * of the injected IExplicitTransformer instances by Name. Nothing is cached, so each public call
 * re-reads the configuration and creates fresh DirectTransformers. Explicit instances are reused,
 * and their Scope is overwritten on every build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Configuration;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.CustomExceptions;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <inheritdoc/>
    [Export(new[] { typeof(ITransformerProvider) }, IsSingleton = true)]
    public class TransformerProvider : ITransformerProvider
    {
        #region Private fields

        // Translates configuration scopes to transformer scopes. Only General and Program are
        // mapped, so any other ScopeType makes the indexer throw KeyNotFoundException during a
        // build.
        private readonly IDictionary<ScopeType, TransformerScope> scopeMap = new Dictionary<ScopeType, TransformerScope>
        {
            {ScopeType.General, TransformerScope.General}, 
            {ScopeType.Program, TransformerScope.Program}
        };

        private readonly ITransferSettingsConfigurationReader transferSettingsConfigurationReader;
        // Lookups by name run against this list, which is filled once in the constructor.
        private readonly IList<IExplicitTransformer> explicitTransformers;
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;

        #endregion

        #region Private classes

        /// <summary>
        /// Aggregate class to collect all implicit transformers while parsing the configuration.
        /// </summary>
        private class TransferSettingsConfiguration
        {
            /// <summary>
            /// AllTransferrableActions receives every built transformer.
            /// ImplicitTransferrableActions receives only those from implicit items, so it is
            /// always a subset of the first.
            /// </summary>
            public readonly IList<ITransformer> AllTransferrableActions;
            public readonly IList<ITransformer> ImplicitTransferrableActions;

            public TransferSettingsConfiguration()
            {
                ImplicitTransferrableActions = new List<ITransformer>();
                AllTransferrableActions = new List<ITransformer>();
            }
        }

        /// <summary>
        /// POCO class for holding trimmer action information
        /// </summary>
        private class TrimmerActionProperties
        {
            /// <summary>
            /// Main constructor
            /// </summary>
            /// <param name="actionType">The action type</param>
            /// <param name="transformerScope">The transformer scope</param>
            /// <param name="collectionsToPopulate">The collections to be populated</param>
            public TrimmerActionProperties(ActionType actionType, ScopeType transformerScope, IList<ITransformer>[] collectionsToPopulate)
            {
                ActionType = actionType;
                TransformerScope = transformerScope;
                CollectionsToPopulate = collectionsToPopulate;
            }

            /// <summary>
            /// The action type
            /// </summary>
            public ActionType ActionType { get; private set; }

            /// <summary>
            /// The transformer scope
            /// </summary>
            public ScopeType TransformerScope { get; private set; }

            /// <summary>
            /// The collections to populate
            /// </summary>
            public IList<ITransformer>[] CollectionsToPopulate { get; private set; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Main Constructor
        /// </summary>
        /// <param name="transferSettingsConfigurationReader">The TransferSettings configuration file reader</param>
        /// <param name="explicitTransformers">Explicit transformers</param>
        /// <param name="hearingInstrumentTrimmerHelper">The hearing instrument trimmer helper</param>
        [ImportingConstructor]
        public TransformerProvider(ITransferSettingsConfigurationReader transferSettingsConfigurationReader, IEnumerable<IExplicitTransformer> explicitTransformers, IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
        {
            this.transferSettingsConfigurationReader = transferSettingsConfigurationReader;
            // ToList enumerates the injected sequence once, so every later name lookup sees the
            // same instances.
            this.explicitTransformers = explicitTransformers.ToList();
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
        }

        private TransferSettingsConfiguration GetConfiguration(string[] configurationFileNames)
        {
            if (configurationFileNames == null)
            {
                throw new ArgumentNullException("configurationFileNames");
            }

            TransferSettingsConfiguration transferSettingsConfiguration = new TransferSettingsConfiguration();

            // Actions are processed in the reader's order, and that is the order of both resulting
            // lists.
            foreach (TrimmerTransferrableAction trimmerAction in
                transferSettingsConfigurationReader.GetAllTrimmerActions(configurationFileNames))
            {
                AddTransformerToTransformerList(trimmerAction, transferSettingsConfiguration);
            }

            return transferSettingsConfiguration;
        }

        // Builds one transformer for the action and appends it to each collection chosen by
        // GetPropertiesOfTrimmerAction. Unrecognized items and action types are skipped silently.
        private void AddTransformerToTransformerList(TrimmerTransferrableAction trimmerAction, TransferSettingsConfiguration transferSettingsConfiguration)
        {
            var trimmerActionAttributes = GetPropertiesOfTrimmerAction(trimmerAction, transferSettingsConfiguration);

            // A null result means the Item is neither implicit nor explicit, and the action is
            // ignored.
            if (trimmerActionAttributes == null)
            {
                return;
            }
            ITransformer transformer;

            switch (trimmerActionAttributes.ActionType)
            {
                case ActionType.Direct:
                    // A new instance is created per action and per build. TrimmerPaths is a list
                    // of the action's covered trimmer paths.
                    transformer = new DirectTransformer(hearingInstrumentTrimmerHelper)
                    {
                        Name = trimmerAction.Name,
                        Scope = scopeMap[trimmerActionAttributes.TransformerScope],
                        TrimmerPaths = trimmerAction.CoveredTrimmers.Select(t => t.Path).ToList()
                    };
                    break;
                case ActionType.Explicit:
                    // SingleOrDefault throws InvalidOperationException if two explicit
                    // transformers share a name. If there is no match, it yields null, which is
                    // handled below.
                    transformer =
                        explicitTransformers.SingleOrDefault(
                            t => t.Name == trimmerAction.Name);
                    if (transformer == null)
                    {
                        throw new ExplicitTransformerNotFoundException(trimmerAction.Name);
                    }
                    // The shown explicit transformers are exported as singletons, so this sets
                    // Scope on a shared instance. The last configuration action naming a
                    // transformer decides its scope for everyone holding it.
                    transformer.Scope = scopeMap[trimmerActionAttributes.TransformerScope];
                    break;
                // Any other ActionType adds nothing.
                default:
                    return;
            }
            // The same instance goes into every target list, so a transformer from an implicit
            // item appears in both lists.
            foreach (IList<ITransformer> transformationList in trimmerActionAttributes.CollectionsToPopulate)
            {
                transformationList.Add(transformer);
            }
        }

        // ActionType and the Item class are independent. For example, an
        // ImplicitTransferrableAction whose Type is Explicit still resolves an explicit
        // transformer but is also placed in the implicit list.
        private TrimmerActionProperties GetPropertiesOfTrimmerAction(TrimmerTransferrableAction trimmerAction, TransferSettingsConfiguration transferSettingsConfiguration)
        {
            ActionType type;
            ScopeType scope;
            IList<ITransformer>[] applicableList;

            if (trimmerAction.Item is ImplicitTransferrableAction transferrableAction)
            {
                type = transferrableAction.Type;
                scope = transferrableAction.Scope;
                // Implicit items populate both the all list and the implicit list.
                applicableList = [transferSettingsConfiguration.AllTransferrableActions, transferSettingsConfiguration.ImplicitTransferrableActions];
            }
            else if (trimmerAction.Item is ExplicitTransferrableAction action)
            {
                type = action.Type;
                scope = action.Scope;
                // Explicit items populate only the all list.
                applicableList = [transferSettingsConfiguration.AllTransferrableActions];
            }
            else
            {
                return null;
            }

            return new TrimmerActionProperties(type, scope, applicableList);
        }


        /// <inheritdoc/>
        public IList<ITransformer> GetImplicitlyCalledTransformersByScope(TransformerScope scope, string[] configurationFileNames)
        {
            if (configurationFileNames == null)
            {
                throw new ArgumentNullException("configurationFileNames");
            }
            // Filtering by scope happens after the full build, so every action is still resolved
            // and may throw even if it is out of scope.
            return GetConfiguration(configurationFileNames).ImplicitTransferrableActions.Where(t => t.Scope == scope).ToList();
        }

        /// <inheritdoc/>
        public IList<ITransformer> GetAllTransformers(string[] configurationFileNames)
        {
            if (configurationFileNames == null)
            {
                throw new ArgumentNullException("configurationFileNames");
            }
            // A new list is returned per call, so callers can modify it without affecting later
            // calls.
            return GetConfiguration(configurationFileNames).AllTransferrableActions;
        }

        #endregion
    }
}
