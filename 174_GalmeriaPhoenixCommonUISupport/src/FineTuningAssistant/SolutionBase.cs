/*
 * Abstract base for fine-tuning assistant solutions. It holds the fitting session, the selected
 * category, topic and complaint, and the sides a solution may be applied to, and it builds
 * resource keys for solution labels. Derived classes build their UI data in CreateSolution and
 * apply a solution through ExecuteApplySolution. That method disables the apply buttons, records
 * an undo action whose name comes from an override of GetUndoRedoActionName, and then calls the
 * fine-tuning assistant manager. OnFineTuningAssistantDataChanged re-enables the buttons when it
 * is given an event for the same fitting session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    public abstract class SolutionBase : PhoenixLanguageAwareBase, IFineTuningAssistantSolution
    {
        public readonly string FittingSessionId;
        public readonly Category SelectedCategory;
        public readonly Topic SelectedTopic;
        public readonly Complaint SelectedComplaint;

        protected readonly Lazy<IFineTuningAssistantManager> fineTuningAssistantManager;
        protected readonly Lazy<IUndoRedoManager> undoRedoManager;

        /// <summary>
        /// May be null, in which case IsSideAvailable reports false for every query.
        /// </summary>
        protected StrictSide[] availableSides;

        /// <summary>
        /// Starts true and is read only through AreApplyButtonsEnabled, so derived classes decide
        /// how the flag gates their commands.
        /// </summary>
        private bool applyButtonsEnabled = true;

        public SolutionBase(string fittingSessionId, StrictSide[] availableSides, Category selectedCategory, Topic selectedTopic, Complaint selectedComplaint, Lazy<IFineTuningAssistantManager> fineTuningAssistantManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
        {
            FittingSessionId = fittingSessionId;
            this.availableSides = availableSides;
            SelectedCategory = selectedCategory;
            SelectedTopic = selectedTopic;
            SelectedComplaint = selectedComplaint;

            this.fineTuningAssistantManager = fineTuningAssistantManager;
            this.undoRedoManager = undoRedoManager;
        }

        protected void OnFineTuningAssistantDataChanged(FineTuningAssistantDataChangedEvent e)
        {
            // Events for other fitting sessions are ignored, so an apply in one session never
            // re-enables buttons in another.
            if (FittingSessionId == e.FittingSessionId)
            {
                EnableApplyButtons();
            }
        }

        protected void DisableApplyButtons()
        {
            applyButtonsEnabled = false;
        }

        protected void EnableApplyButtons()
        {
            applyButtonsEnabled = true;
        }

        protected bool AreApplyButtonsEnabled
        {
            get { return applyButtonsEnabled; }
        }

        /// <summary>
        /// True when each of the sides is among the solution's available sides (MatrixSolutionViewModelFactory enables its
        /// apply commands so).
        /// </summary>
        protected bool IsSideAvailable(params StrictSide[] sides)
        {
            // A null availableSides makes this false. An empty sides argument with a non-null
            // availableSides gives true, because All over no items is true.
            return availableSides != null && sides.All(side => availableSides.Contains(side));
        }

        protected static string GetSolutionLabelKey(string id)
        {
            if (id == null)
            {
                return null;
            }

            // For example, id "Abc" gives "String.FineTuningAssistant.Solution.Abc.Label".
            return "String.FineTuningAssistant.Solution." + id + ".Label";
        }

        protected static string GetSolutionLabelKey(string id, IEnumerable<TextParameter> parameters)
        {
            // Unlike the single-argument overload, a null id does not return null here. String
            // concatenation treats null as empty, so a key is still built.
            var baseId = "String.FineTuningAssistant.Solution." + id + ".Label";

            if (parameters == null || !parameters.Any())
            {
                return baseId;
            }

            // Parameter names are joined with ", ", so names A and B give the base key followed by
            // ".Format(A, B)".
            string parameterString = parameters.Select(p => p.ParameterName).Aggregate((a, b) => a + ", " + b);

            return baseId + ".Format(" + parameterString + ")";
        }

        protected virtual string GetUndoRedoActionName(string solutionId, StrictSide[] sides)
        {
            // Both base overloads throw, so any subclass that calls ExecuteApplySolution must
            // override whichever overload that call reaches.
            throw new InvalidOperationException("No undo redo action name available for SolutionBase. Use specialized Solution instance");
        }

        protected virtual string GetUndoRedoActionName(string actionFormattingKey, StrictSide[] sides, string labelKeyRight, string labelKeyLeft)
        {
            throw new InvalidOperationException("No undo redo action name available for SolutionBase. Use specialized Solution instance");
        }

        protected string SideHeaderUpperFormatKey => "String.FineTuningAssistant.ApplyCommand.{0}.Label";

        protected void ExecuteApplySolution<T>(Sideable<string> solutionIds, Sideable<string> actionIds, StrictSide[] sides, Sideable<T> solutionInformation) where T : SolutionInformation
        {
            DisableApplyButtons();

            string undoRedoActionName;

            // One action name is used when both sides share an action id or only one side has an
            // id. The ?? operator picks the side that is present. If both sides are null,
            // GetSolutionLabelKey returns null and that null is passed to the override.
            if (actionIds.Left == actionIds.Right || actionIds.Left == null || actionIds.Right == null)
            {
                undoRedoActionName = GetUndoRedoActionName(GetSolutionLabelKey(actionIds.Left ?? actionIds.Right), sides);
            }
            else
            {
                var actionIdCombined = new Sideable<string>
                {
                    Left = GetSolutionLabelKey(actionIds.Left),
                    Right = GetSolutionLabelKey(actionIds.Right)
                };
                // When the two sides have different action ids, both label keys go to the
                // mixed-case format key. They are passed right first, matching the order of the
                // sides array given with them.
                undoRedoActionName = GetUndoRedoActionName("String.FineTuningAssistant.Undo.MixedCase.Format(Right.Left)", new[] { StrictSide.Right, StrictSide.Left }, actionIdCombined.Right, actionIdCombined.Left);
            }

            undoRedoManager.Value.CreateUndoAction(FittingSessionId, undoRedoActionName);

            // The usage-logging path combines the selected category, topic, complaint, the sides
            // and the per-side solution information. solutionIds tells the manager which solution
            // applies on each side.
            fineTuningAssistantManager.Value.ApplyFineTuning(FittingSessionId, UsageLoggingUtility.CreateApplySolutionPath(SelectedCategory, SelectedTopic, SelectedComplaint, sides, solutionInformation), solutionIds);
        }

        public abstract FineTuningAssistantSolutionUIData CreateSolution();

        /// <summary>
        /// Sides without a solution give a null id.
        /// </summary>
        public static Sideable<string> ExtractSolutionIds(Sideable<Solution> solutions)
        {
            return new Sideable<string>
            {
                Left = solutions.Left?.Id,
                Right = solutions.Right?.Id
            };
        }

        public static Sideable<string> ExtractActionIds(Sideable<Solution> solutions)
        {
            return new Sideable<string>
            {
                Left = solutions.Left?.UndoTextId,
                Right = solutions.Right?.UndoTextId
            };
        }

        /// <summary>
        /// The result carries only the requested side's value. The other side stays as a freshly
        /// constructed Sideable&lt;string&gt; leaves it.
        /// </summary>
        public static Sideable<string> ExtractSide(Sideable<string> ids, StrictSide sideToExtract)
        {
            var side = new Sideable<string>();

            side.Assign(sideToExtract, ids.Value(sideToExtract));

            return side;
        }
    }
}
