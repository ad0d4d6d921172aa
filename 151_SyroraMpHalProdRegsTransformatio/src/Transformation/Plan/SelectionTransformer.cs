/*
 * Chooses effect states for a program slot. Every parameter is evaluated once, then the
 * transformations are tried in order, and the first whose conditions all hold supplies the
 * results. Conditions compare the upper-cased parameter value with include and exclude lists. If
 * nothing matches, an InvalidOperationException is thrown, tagged with the parameter values that
 * were used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class SelectionTransformer : Transformer
    {
        public IEnumerable<ParameterNode> Parameters { get; }

        public IEnumerable<TransformationNode> Transformations { get; }

        public SelectionTransformer(
            ILookup<ProgramSlotInfo, EffectRecord> slot2Records,
            IEnumerable<FunctionNode> functions,
            IEnumerable<ParameterNode> parameters,
            IEnumerable<TransformationNode> transformations)
            : base(slot2Records, functions)
        {
            if (transformations == null)
            {
                throw new ArgumentNullException(nameof(transformations));
            }

            // A null parameter list becomes empty, so any condition then fails in
            // GetParameterValue with KeyNotFoundException.
            this.Parameters = parameters ?? new List<ParameterNode>(0);
            // The outer list is built now, but each node's Results stays a lazy Select, so link
            // resolution and its ArgumentException happen when GetResults enumerates it.
            this.Transformations = transformations.Select(transformation => {
                var newResults = transformation.Results.Select(result =>
                {
                    // Undotted links such as 'Mode' name a parameter, while dotted or null links
                    // are used as they are.
                    if (result.Link?.Split('.').Length != 1)
                    {
                        return result;
                    }
                    var parameterForResult = parameters?.SingleOrDefault(p => p.Name == result.Link);
                    if (parameterForResult is null)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not find <Parameter> '{0}' referred to by <Result> '{1}'", result.Link, result.Name));
                    }
                    return new ParameterNode(result.Name, parameterForResult);
                });
                return new TransformationNode(transformation.Conditions, newResults);
                }).ToList();
        }

        protected override IEnumerable<TransformationResult> GetTransformerResults(
            IInputProvider inputProvider,
            Dictionary<string, object> functionOutputValues,
            ProgramSlotInfo programSlotInfo)
        {
            var parameterValues =
                this.Parameters.ToDictionary(p => p.Name,
                    p => p.LookUpParameterValue(
                        inputProvider,
                        functionOutputValues,
                        programSlotInfo));

            // Parameter lookup failures above escape untagged; only failures from here on carry
            // the parameter values.
            try
            {
                // Order matters: an earlier matching transformation hides every later one, and a
                // transformation with no conditions always matches.
                var result = this.Transformations
                                 .FirstOrDefault(
                                     transformation =>
                                         transformation.Conditions.All(
                                             condition => IsConditionSatisfied(parameterValues, condition)))
                                 ?.GetResults(inputProvider, functionOutputValues, programSlotInfo);

                // A match with no results yields an empty list, not null, so it does not throw.
                return result ??
                       throw new InvalidOperationException(
                           "Couldn't find a transformation where all conditions are satisfied");
            }
            catch (Exception exception)
            {
                exception.Data["TransformationInput"] = parameterValues;
                throw;
            }
        }

        private static bool IsConditionSatisfied(IReadOnlyDictionary<string, object> parameterValues, ConditionNode condition)
        {
            // Example: the value 'on' becomes 'ON'. Includes ['ON'] pass, and includes ['OFF']
            // fail whatever the excludes are. With no includes, excludes ['OFF'] pass, and with
            // both lists empty the condition holds.
            return (condition.IncludeValues.Any(includevalue => GetParameterValue(parameterValues, condition.Parameter) == includevalue)) ||
                    (!condition.IncludeValues.Any() && condition.ExcludeValues.All(excludeValue => GetParameterValue(parameterValues, condition.Parameter) != excludeValue));
        }

        private static string GetParameterValue(
            IReadOnlyDictionary<string, object> parameterValues,
            string parameter)
        {
            if (parameterValues.TryGetValue(parameter, out var selectionParameterValue) == false)
            {
                throw new KeyNotFoundException("Couldn't find transformation Parameter " + parameter);
            }

            // A null value stays null, so it equals no non-null include entry and passes every
            // non-null exclude entry.
            return selectionParameterValue?.ToString().ToUpperInvariant();
        }
    }
}
