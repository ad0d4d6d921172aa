/*
 * Extension helpers that turn the manager's complaint and solution model into the Category, Topic,
 * Complaint and Solution tree, send trimmer-service actions to the trimmer proxy, and map trimmer
 * actions to usage-logging records. ConvertToCategory groups complaints by category id and then by
 * topic id. CombineSolutions pairs each complaint's solutions by side, and
 * ValidateConformsToDesignRestrictions rejects a two-sided pair with differing ids unless the left
 * type is ReadOnly, GainTrimmer or MpoTrimmer. RemoveUnavailableSolutions and
 * EnsureRecommendedSolutionExist change solution lists in place so that a recommended entry stays
 * after filtering. Actions for any other service are returned unchanged by
 * PrepareActionInformation and are not run by ExecuteAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal static class FineTuningAssistantUtility
    {
        private const string TrimmerServiceName = "TrimmerService";

        /// <summary>
        /// Returns the text ids of this solution that the aggregate validation reports as
        /// unavailable; a validation that is not aggregate yields nothing. Example: solution texts
        /// {A, B} and reported ids {B, C} give {B}. Intersect also removes duplicate ids.
        /// </summary>
        internal static IEnumerable<string> GetUnavailableTextIds(
            this FineTuningAssistantSolutionWithAction fineTuningAssistantSolutionWithAction,
            IFineTuningAssistantDataAccessor           fineTuningAssistantDataAccessor,
            IActionValidation                          actionValidation)
        {
            if (actionValidation is IAggregateActionValidation aggregateActionValidation)
            {
                var invalidTextIds = aggregateActionValidation.GetUnavailableTextIds(fineTuningAssistantDataAccessor);

                //remove the process results which are not an expected text id of the solution
                return fineTuningAssistantSolutionWithAction.ParameterizedTexts.Select(t => t.TextId)
                                                                               .Intersect(invalidTextIds);
            }

            return Enumerable.Empty<string>();
        }

        internal static void RemoveUnavailableSolutions(this FineTuningAssistantComplaint[] fineTuningAssistantComplaints, StrictSide side)
        {
            // The array is enumerated, not the lists being changed, so removing from a complaint's
            // Solutions does not disturb the loop. Complaints with no unavailable solution on this
            // side are left as they are.
            foreach (var complaint in fineTuningAssistantComplaints.Where(complaint => complaint.Solutions.Any(s => s.IsUnavailable.Value(side))))
            {
                complaint.Solutions.RemoveAll(c => c.IsUnavailable.Value(side));
                // Removing unavailable solutions may have removed the recommended one, so a
                // replacement is promoted here when any solution remains.
                if (complaint.Solutions.Any())
                {
                    // A complaint can end with an empty list; it is skipped here because
                    // EnsureRecommendedSolutionExist calls First, which throws on an empty list.
                    EnsureRecommendedSolutionExist(complaint.Solutions);
                }
            }
        }

        /// <summary>
        /// Requires a non-empty list whenever no entry is recommended. The first entry is forced to
        /// recommended, and so is the first other entry with the same Id but a different
        /// EarpieceOption. Example: [X/optA, Y, X/optB] marks X/optA and X/optB. At most one such
        /// twin is promoted.
        /// </summary>
        internal static void EnsureRecommendedSolutionExist(this List<FineTuningAssistantSolution> solutions)
        {
            if (!solutions.Any(s => s.IsRecommended()))
            {
                // If there are multiple solution with the same solution id, choose only one to be recommended
                var firstSolution = solutions.First();
                firstSolution.ForceToRecommended();
                solutions.FirstOrDefault(s => s.Id == firstSolution.Id && s.EarpieceOption != firstSolution.EarpieceOption)?.ForceToRecommended();
            }
        }

        internal static FineTuningAssistantAction PrepareActionInformation(this FineTuningAssistantAction fineTuningAssistantAction, SessionData sessionData, ITrimmerServiceProxy trimmerProxy)
        {
            //when  the action is a trimmer service action, ask the corresponding trimmer assistant to prepare the action (solution derivation)
            if (fineTuningAssistantAction.ServiceName == TrimmerServiceName)
            {
                // The proxy returns the action to use in place of the one passed in.
                return trimmerProxy.PrepareSolutionInformation(fineTuningAssistantAction, sessionData);
            }

            return fineTuningAssistantAction;
        }

        internal static void ExecuteAction(this FineTuningAssistantAction fineTuningAssistantAction, SessionData sessionData, FineTuningAssistantPath fineTuningAssistantPath, StrictSide[] sides, ITrimmerServiceProxy? trimmerProxy)
        {
            //when  the action is a trimmer service action, ask the corresponding trimmer assistant to execute the action
            if (fineTuningAssistantAction.ServiceName == TrimmerServiceName)
            {
                // Uses the same service-name test as PrepareActionInformation, so the two always
                // route the same actions.
                trimmerProxy.ExecuteAction(fineTuningAssistantAction, fineTuningAssistantPath, sides, sessionData);
            }
        }

        /// <summary>
        /// Builds one Category per distinct category id and one Topic per distinct topic id within
        /// it, adding complaints in input order. An empty input gives an empty array, not null.
        /// </summary>
        internal static Category[]? ConvertToCategory(this FineTuningAssistantComplaint[] fineTuningAssistantComplaints)
        {
            var categories = new Dictionary<string, Category>();

            foreach (var fineTuningAssistantComplaint in fineTuningAssistantComplaints)
            {
                var categoryId = fineTuningAssistantComplaint.Category.Id;
                var topicId = fineTuningAssistantComplaint.Topic.Id;

                if (!categories.TryGetValue(categoryId, out var category))
                {
                    category = new Category
                    {
                        Id          = categoryId,
                        Description = fineTuningAssistantComplaint.Category.Description,
                        SectionId   = fineTuningAssistantComplaint.CategorySectionId
                    };
                    categories.Add(categoryId, category);
                }

                // Topics are added only when this lookup finds nothing, so topic ids stay unique
                // within a category and SingleOrDefault does not meet duplicates.
                var topic = category.Topics.SingleOrDefault(t => t.Id == topicId);
                if (topic == null)
                {
                    topic = new Topic
                    {
                        Id          = topicId,
                        Description = fineTuningAssistantComplaint.Topic.Description,
                        SectionId   = fineTuningAssistantComplaint.TopicSectionId
                    };
                    // Topics is an array, so a new array with the topic added replaces it.
                    // categories[categoryId] is the same instance as category.
                    categories[categoryId].Topics = Concat(categories[categoryId].Topics, topic);
                }

                // topic refers to the object stored in the category's Topics, so replacing its
                // Complaints updates the tree being built.
                topic.Complaints = Concat(topic.Complaints, fineTuningAssistantComplaint.ConvertToComplaint());
            }

            return categories.Values.ToArray();
        }

        /// <summary>
        /// For each side, groups the changed curves by CurveType and keeps the distinct programs of
        /// each type. Example: [(Gain, P1), (Gain, P1), (Mpo, P2)] gives [Gain: {P1}, Mpo: {P2}].
        /// </summary>
        internal static Sideable<ChangedResponseCurve[]?> ToChangedResponse(this Sideable<ResponseCurveScope[]?> rawModifiedCurves)
        {
            return rawModifiedCurves.Select((ResponseCurveScope[]? curves) =>
                {
                    return curves.ToLookup(curve => curve.CurveType, curve => curve.Program);
                })
                                    .Select((ILookup<CurveType, ProgramSlot> changedCurves) =>
                                     {
                                         return changedCurves.Select(data =>
                                                              {
                                                                  return new ChangedResponseCurve
                                                                  {
                                                                      CurveType = data.Key, Programs = data.Distinct().ToArray()
                                                                  };
                                                              })
                                                              .ToArray();
                                     });
        }

        internal static FineTuningAssistantUsageLoggingMatrixAction ConvertToUsageLoggingMatrixAction(
            this MatrixTrimmerAction matrixTrimmerAction)
        {
            // Locator is stored as its string form so that a consumer can rebuild it with
            // Locator.TryParse.
            return new FineTuningAssistantUsageLoggingMatrixAction
            {
                Locator            = matrixTrimmerAction.Locator.ToString(),
                Delta              = matrixTrimmerAction.Delta,
                Frequencies        = matrixTrimmerAction.Frequencies,
                CrossoverFrequencies = matrixTrimmerAction.CrossoverFrequencies,
                Levels             = matrixTrimmerAction.Levels,
            };
        }

        internal static FineTuningAssistantUsageLoggingAction ConvertToUsageLoggingAction(this TrimmerAction trimmerAction)
        {
            return new FineTuningAssistantUsageLoggingAction
            {
                Locator = trimmerAction.Locator.ToString(), Value = trimmerAction.Value,
            };
        }

        private static Complaint ConvertToComplaint(this FineTuningAssistantComplaint fineTuningAssistantComplaint)
        {
            // IsEnabled is always true at complaint level; per-side enablement is set on each
            // Solution by ConvertToSolution.
            return new Complaint
            {
                Id = fineTuningAssistantComplaint.Id,
                Description = fineTuningAssistantComplaint.Description,
                Solutions = CombineSolutions(fineTuningAssistantComplaint.Solutions).ToArray(),
                SectionId = fineTuningAssistantComplaint.SolutionSectionId,
                IsEnabled = true
            };
        }

        /// <summary>
        /// Lazy iterator, so a validation exception or a SingleOrDefault failure is raised when
        /// ToArray in ConvertToComplaint enumerates it. Priorities match case-insensitively, and
        /// solutions with null Sides or another priority are skipped.
        /// </summary>
        private static IEnumerable<Sideable<Solution>> CombineSolutions(IList<FineTuningAssistantSolution> fineTuningAssistantSolutions)
        {
            var recommendedRightSolution = fineTuningAssistantSolutions.Where(s => s.SolutionPriority.Equals("Recommended", StringComparison.InvariantCultureIgnoreCase) && s.Sides != null && s.Sides.Contains(StrictSide.Right))
                                                                       .Select(s => s.ConvertToSolution(StrictSide.Right));
            var recommendedLeftSolution  = fineTuningAssistantSolutions.Where(s => s.SolutionPriority.Equals("Recommended", StringComparison.InvariantCultureIgnoreCase) && s.Sides != null && s.Sides.Contains(StrictSide.Left))
                                                                       .Select(s => s.ConvertToSolution(StrictSide.Left));
            // Always yielded first, even when neither side has a recommended solution and both
            // sides are null. More than one recommended solution on a side makes SingleOrDefault
            // throw.
            var solution = new Sideable<Solution>
            {
                Left  = recommendedLeftSolution.SingleOrDefault(), Right = recommendedRightSolution.SingleOrDefault()
            };
            ValidateConformsToDesignRestrictions(solution);
            yield return solution;

            var additionalRightSolutions = fineTuningAssistantSolutions.Where(s => s.SolutionPriority.Equals("Additional", StringComparison.InvariantCultureIgnoreCase) && s.Sides != null && s.Sides.Contains(StrictSide.Right))
                                                                       .Select(s => s.ConvertToSolution(StrictSide.Right))
                                                                       .ToArray();
            var additionalLeftSolutions = fineTuningAssistantSolutions.Where(s => s.SolutionPriority.Equals("Additional", StringComparison.InvariantCultureIgnoreCase) && s.Sides != null && s.Sides.Contains(StrictSide.Left))
                                                                      .Select(s => s.ConvertToSolution(StrictSide.Left))
                                                                      .ToArray();

            //both sides are not mandatory, the UI will handle empty solution because of mono-websolfile
            for (var index = 0; index < Math.Max(additionalLeftSolutions.Length, additionalRightSolutions.Length); index++)
            {
                // Additional solutions are paired by index. Example: left [L1, L2] and right [R1]
                // give (L1, R1) and then (L2, null).
                var rightSolution = index < additionalRightSolutions.Length ? additionalRightSolutions[index] : null;
                var leftSolution  = index < additionalLeftSolutions.Length ? additionalLeftSolutions[index] : null;

                var sidedSolution = new Sideable<Solution>
                {
                    Left = leftSolution, Right = rightSolution
                };
                ValidateConformsToDesignRestrictions(sidedSolution);
                yield return sidedSolution;
            }
        }

        private static Solution ConvertToSolution(this FineTuningAssistantSolution fineTuningAssistantSolution, StrictSide side)
        {
            // Solutions without an action become "ReadOnly" with an empty UndoTextId. That Type is
            // what ValidateConformsToDesignRestrictions checks.
            var fineTuningAssistantSolutionWithAction = fineTuningAssistantSolution as FineTuningAssistantSolutionWithAction;
            return new Solution
            {
                Id = fineTuningAssistantSolution.Id,
                Description = fineTuningAssistantSolution.Description,
                IsEnabled = fineTuningAssistantSolution.IsEnabled.Value(side),
                TextIds = fineTuningAssistantSolution.ParameterizedTexts.ConvertTextIds(),
                UnavailableTextIds = fineTuningAssistantSolution.UnavailableTextIds,
                Priority = fineTuningAssistantSolution.SolutionPriority,
                UndoTextId = fineTuningAssistantSolutionWithAction != null ? fineTuningAssistantSolutionWithAction.UndoTextId : string.Empty,
                Type = fineTuningAssistantSolutionWithAction != null ? fineTuningAssistantSolutionWithAction.Action.ActionType : "ReadOnly"
            };
        }

        private static FormattedText[] ConvertTextIds(this IEnumerable<ParameterizedText> parameterizedTexts)
        {
            var textInfo = new List<FormattedText>();
            foreach (var parameterizedText in parameterizedTexts)
            {
                var formattedText = new FormattedText
                {
                    TextId = parameterizedText.TextId
                };

                var textParameters = new List<TextParameter>();

                if (parameterizedText.Parameters != null)
                {
                    // Each parameter deconstructs into its index, string representation and name.
                    foreach (var (index, strRep, name) in parameterizedText.Parameters)
                    {
                        var textParameter = new TextParameter
                        {
                            ParameterIndex = index,
                            Parameter      = strRep,
                            ParameterName  = name,
                        };
                        textParameters.Add(textParameter);
                    }
                }

                // Texts with no parameters get null rather than an empty array.
                formattedText.Parameters = textParameters.Any() ? textParameters.ToArray() : null;

                textInfo.Add(formattedText);
            }

            return textInfo.ToArray();
        }

        private static T[] Concat<T>(T[] inputArr, T toAdd)
        {
            // Allocates a new array on every call, copying all existing items.
            return inputArr.Concat(new[] { toAdd }).ToArray();
        }

        private static void ValidateConformsToDesignRestrictions(Sideable<Solution> solution)
        {
            // Only two-sided pairs are checked, and only the left side's Type decides which rule
            // applies. Example: left type "Matrix" with id "a" and right id "b" throws, while a
            // "GainTrimmer" pair with the same ids "a" and "b" passes.
            if (solution.HasBoth())
            {
                switch (solution.Left.Type)
                {
                    case "ReadOnly":
                    case "GainTrimmer":
                    case "MpoTrimmer":
                        //these are allowed to be different
                        return;
                    default:
                        if (solution.Left.Id != solution.Right.Id)
                        {
                            throw new ArgumentException($"The solutions must be the same for both sides for the given solution \"{solution.Left.Type}\".");
                        }
                        break;
                }
            }
        }
    }
}
