/*
 * Routes a fine-tuning assistant action to the simple or matrix trimmer proxy by its runtime type,
 * then reports the outcome through the fitting engine event broker. The broker is told first of
 * the changed trimmers, then of each non-empty set of changed curves, then that the session's
 * assistant data changed. Before a solution is offered, it can also fill in, per side, why each
 * trimmer of a simple action can or cannot be adjusted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    [Export(typeof(ITrimmerServiceProxy), IsSingleton = true)]
    internal class TrimmerServiceProxy : ITrimmerServiceProxy
    {
        private readonly MatrixTrimmerProxy matrixTrimmerProxy;
        private readonly SimpleTrimmerProxy simpleTrimmerProxy;
        private readonly IFittingEngineEventBroker fittingEngineEventBroker;

        [ImportingConstructor]
        internal TrimmerServiceProxy(MatrixTrimmerProxy matrixTrimmerProxy, SimpleTrimmerProxy simpleTrimmerProxy, IFittingEngineEventBroker fittingEngineEventBroker)
        {
            this.matrixTrimmerProxy = matrixTrimmerProxy;
            this.simpleTrimmerProxy = simpleTrimmerProxy;
            this.fittingEngineEventBroker = fittingEngineEventBroker;
        }

        public void ExecuteAction(
            FineTuningAssistantAction fineTuningAssistantAction,
            FineTuningAssistantPath fineTuningAssistantPath,
            StrictSide[] sides,
            SessionData sessionData)
        {
            // Gain and MPO actions both go to the matrix proxy. Any other action type, including
            // null, throws before any event is raised.
            var trimmerResult = fineTuningAssistantAction switch
            {
                FineTuningAssistantSimpleTrimmerAction action => simpleTrimmerProxy.ExecuteSimpleTrimmerAction(action, fineTuningAssistantPath, sides, sessionData),
                FineTuningAssistantGainTrimmerAction action => matrixTrimmerProxy.ExecuteGainTrimmerAction(action, fineTuningAssistantPath, sides, sessionData),
                FineTuningAssistantMpoTrimmerAction action => matrixTrimmerProxy.ExecuteMpoTrimmerAction(action, fineTuningAssistantPath, sides, sessionData),
                _ => throw new ArgumentException(@"Type of FineTuningAssistantAction not valid", nameof(fineTuningAssistantAction))
            };

            // The results are materialised once so that the trimmer list and the curve loop below
            // read the same results, without enumerating the proxy's sequence twice.
            var results = trimmerResult as TrimmerActionResult[] ?? trimmerResult.ToArray();

            var modifiedTrimmers = GetAllModifiedTrimmers(results);

            // A single TrimmerChanged covers all results and is raised even when no trimmer was
            // modified.
            fittingEngineEventBroker.TrimmerChanged(sessionData.SessionId, modifiedTrimmers);

            foreach (var result in results)
            {
                // Null or empty curve sets are skipped, so ResponseChanged fires once per result
                // that actually changed curves.
                if (result.ModifiedCurves?.AsEnumerable().Any() == true)
                {
                    fittingEngineEventBroker.ResponseChanged(sessionData.SessionId, result.ModifiedCurves.ToChangedResponse());
                }
            }

            fittingEngineEventBroker.FineTuningAssistantDataChanged(sessionData.SessionId);
        }

        /// <summary>
        /// Only simple trimmer actions are enriched, and other actions come back unchanged. The
        /// same instance is returned, mutated in place.
        /// </summary>
        public FineTuningAssistantAction PrepareSolutionInformation(FineTuningAssistantAction fineTuningAssistantAction, SessionData sessionData)
        {
            if (fineTuningAssistantAction is FineTuningAssistantSimpleTrimmerAction action)
            {
                GetSimpleActionInformation(sessionData, action);
            }

            return fineTuningAssistantAction;
        }

        private void GetSimpleActionInformation(SessionData sessionData, FineTuningAssistantSimpleTrimmerAction simpleFineTuningAction)
        {
            var simpleActionInformations = simpleTrimmerProxy.GetSimpleActionInformation(simpleFineTuningAction, sessionData);

            var trimmerInformation = new List<TrimmerInformation>();

            foreach (var simpleActionInformation in simpleActionInformations)
            {
                // A null information entry still yields a TrimmerInformation with only its
                // prevention cause set, so the list keeps one entry per returned item.
                var trimmerInfo = new TrimmerInformation();
                
                if (simpleActionInformation != null)
                {
                    trimmerInfo.TrimmerName = simpleActionInformation.TrimmerName;
                    trimmerInfo.AppliedDelta = simpleActionInformation.ToValue;
                    trimmerInfo.CurrentSetting = simpleActionInformation.CurrentValue;
                    trimmerInfo.PossibleValues = simpleActionInformation.PossibleValues;
                }

                trimmerInfo.TrimmerPreventionCause = new Sideable<TrimmerPreventionCause?>();
                
                // Each side starts as FeatureSupported, and the first matching check below
                // overrides it, in this order: missing info, read-only, a single possible value,
                // neither delta nor current setting, then a current setting with no delta. For
                // example, a side that is not read-only, has several possible values,
                // CurrentSetting "3" and an empty AppliedDelta ends as LimitReached.
                foreach (var side in sessionData.InstrumentSelection.StrictSides())
                {
                    trimmerInfo.TrimmerPreventionCause.Assign(side, TrimmerPreventionCause.FeatureSupported);
                    if (simpleActionInformation == null)
                    {
                        trimmerInfo.TrimmerPreventionCause.Assign(side, TrimmerPreventionCause.FeatureNotSupported);
                    }
                    else if (simpleActionInformation.IsReadOnly.Value(side))
                    {
                        trimmerInfo.TrimmerPreventionCause.Assign(side, TrimmerPreventionCause.FeatureReadOnly);
                    }
                    else if (trimmerInfo.PossibleValues.Value(side)?.Length == 1)
                    {
                        trimmerInfo.TrimmerPreventionCause.Assign(side, TrimmerPreventionCause.FeatureNotAdjustable);
                    }
                    else if (string.IsNullOrEmpty(trimmerInfo.AppliedDelta.Value(side)) && string.IsNullOrEmpty(trimmerInfo.CurrentSetting.Value(side)))
                    {
                        trimmerInfo.TrimmerPreventionCause.Assign(side, TrimmerPreventionCause.FeatureNotSupported);
                    }
                    else if (string.IsNullOrEmpty(trimmerInfo.AppliedDelta.Value(side)) && !string.IsNullOrEmpty(trimmerInfo.CurrentSetting.Value(side)) )
                    {
                        trimmerInfo.TrimmerPreventionCause.Assign(side, TrimmerPreventionCause.LimitReached);
                    }
                }
                
                trimmerInformation.Add(trimmerInfo);
            }

            // This replaces any trimmer information the action held before.
            simpleFineTuningAction.TrimmerInformation = trimmerInformation;
        }

        private static string[] GetAllModifiedTrimmers(TrimmerActionResult[] trimmerActionResults)
        {
            // Flattens the modified trimmer locators of every result into their string forms,
            // keeping duplicates and order.
            var trimmers = trimmerActionResults.SelectMany(result => result.ModifiedTrimmers.Select(locator => locator.ToString()).ToArray()).ToArray();

            return trimmers;
        }
    }
}
