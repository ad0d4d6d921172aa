/*
 * Builds the view model for a fine-tuning solution that moves one or more trimmers over a range,
 * and applies that solution when the user confirms it. CreateSolution fetches the trimmer range
 * information from the fine-tuning assistant manager and renames trimmers through the derived
 * mapping. It turns each parameterized trimmer line of the solution's texts into an item with
 * value keys and limit and enablement flags, and adds a noise-management warning key. The apply
 * command drops sides whose trimmers report FeatureNotSupported, registers an undo action labelled
 * from the header and trimmer-line parameters, and applies the solution to the remaining sides.
 * Derived classes supply the resource mappings, key builders and undo action name, and must assign
 * solutions and conditionCatalog before CreateSolution runs.
 */
#pragma warning disable 1591

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;

    public abstract class TrimmerRangeViewModelFactoryBase : SolutionBase
    {
        /// <summary>
        /// Names looked up in conditionCatalog by GetWarning; if either is absent, GetWarning
        /// throws an ArgumentException.
        /// </summary>
        protected const string HasNoiseManagementAvailableName = "HasNoiseManagementAvailable";
        protected const string IsNoiseManagementOffName = "IsNoiseManagementOff";
        
        /// <summary>
        /// Warning resource keys returned by GetWarning; only NoiseManagementOff is passed through
        /// ConvertToAdvancedNextKey first.
        /// </summary>
        protected const string NoiseManagementOff = "String.FineTuningAssistant.NoiseManagementOff";
        protected const string NoiseManagementUnavailable = "String.FineTuningAssistant.NoiseManagementUnavailable";

        /// <summary>
        /// The solution per side; GetAny picks the one used for ids, texts, priority and type, and
        /// the Left and Right descriptions feed usage logging.
        /// </summary>
        protected Sideable<Solution> solutions;

        /// <summary>
        /// Dereferenced in GetWarning on every CreateSolution, so a derived class has to set it
        /// first.
        /// </summary>
        protected Lazy<IConditionCatalog> conditionCatalog;

        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;

        protected TrimmerRangeViewModelFactoryBase(
            string fittingSessionId,
            StrictSide[] availableSides,
            Category selectedCategory,
            Topic selectedTopic,
            Complaint selectedComplaint,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFineTuningAssistantManager> fineTuningAssistantManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IPhoenixStringResolver> phoenixStringResolver)
            : base(fittingSessionId, availableSides, selectedCategory, selectedTopic, selectedComplaint, fineTuningAssistantManager, undoRedoManager, eventAggregator)
        {
            // Only the resolver is kept here; every other dependency goes to the base class.
            this.phoenixStringResolver = phoenixStringResolver;
        }

        /// <summary>
        /// AdvancedNameKey, ResourceKeyMapping and IsAdvancedNext are the three arguments to every
        /// ConvertToAdvancedNextKey call in this class.
        /// </summary>
        protected abstract string AdvancedNameKey { get; }

        protected abstract List<(string TrimmerName, string ResourceName)> ResourceKeyMapping { get; }

        /// <summary>
        /// Passed to AvailableTextIds to pick which header and trimmer-line texts the solution
        /// shows.
        /// </summary>
        protected abstract IDictionary<string, string> BlFeatureNameToUiStringResourceMapping { get; }

        /// <summary>
        /// Used only when the manager returns a single TrimmerRangeSolution, after its trimmer name
        /// has been remapped.
        /// </summary>
        protected abstract IDictionary<(string, string), string> StringKeySubstitutionMapping { get; }

        protected abstract string GetTrimmerValueKey(string trimmerName, string trimmerValue);

        /// <summary>
        /// Called with true for a trimmer item's tooltip, and with false for the information item
        /// label of TransientNoiseReduction solutions.
        /// </summary>
        protected abstract string GetTrimmerToolTipKey(string trimmerName, bool isUsedForTrimmer);

        /// <summary>
        /// Appended to the end value key only, after that key has been converted.
        /// </summary>
        protected abstract string GetLastItemSuffix(string trimmerName);

        /// <summary>
        /// Replaces a trimmer name the manager reports; later lookups and keys use the replaced
        /// name.
        /// </summary>
        protected abstract Dictionary<string, string> TrimmerNameToStringNameMapping { get; }

        protected abstract string GetInformationItemKey(string trimmerName);

        protected abstract bool IsAdvancedNext { get; }

        /// <summary>
        /// The order matters: buttons are enabled before the apply command is built, so its
        /// can-execute starts true for an enabled solution.
        /// </summary>
        public override FineTuningAssistantSolutionUIData CreateSolution()
        {
            this.EnableApplyButtons();

            //subscribe to changes
            this.SubscribeToEvent<FineTuningAssistantDataChangedEvent>(this.OnFineTuningAssistantDataChanged, EventThread.CurrentThread);

            // The same solution supplies the apply command, the priority and the information
            // fetched below.
            var availableSolution = FineTuningAssistantHelper.GetAny(this.solutions);

            var usageLoggingInformation = this.CreateUsageLoggingInformation();

            var trimmerRangeSolutionInformation = this.GetTrimmerRangeSolutionInformation(availableSolution);
            // Returns null when the manager's information is neither a single nor an aggregate
            // trimmer range solution.
            var trimmerRangeSolution = this.CreateTrimmerRangeViewModel(trimmerRangeSolutionInformation);

            return new FineTuningAssistantBinauralSolutionUIData
            {
                SolutionContent = trimmerRangeSolution,
                WarningKey = this.GetWarning(trimmerRangeSolution),
                AvailableSides = this.HasAvailableSides,
                ApplyBothSidesCommand = this.GetApplyCommand(availableSolution, usageLoggingInformation),
                Priority = availableSolution.Priority,
                SideTrimmerValuesAreInSync = AreTrimmerValuesInSync(trimmerRangeSolutionInformation)
            };
        }

        /// <summary>
        /// Only trimmer lines with parameters become items. A line with no matching trimmer range
        /// solution keeps its default flags and gets no tooltip or information item.
        /// </summary>
        private HierarchicalUIData CreateTrimmerRangeViewModel(TrimmerRangeSolution[] trimmerRangeSolutions)
        {
            if (trimmerRangeSolutions == null)
            {
                return null;
            }

            var firstAvailableSolution = FineTuningAssistantHelper.GetAny(this.solutions);

            var textIds = FineTuningAssistantHelper.AvailableTextIds(firstAvailableSolution, this.BlFeatureNameToUiStringResourceMapping);

            var solutionItem = new FineTuningAssistantTrimmerRangeData { Id = firstAvailableSolution.Id };

            // The label is a delegate, so the header is formatted in the current language each
            // time it is read.
            solutionItem.SetResourceLabelDelegate(
                () => this.FormatResourceString(FineTuningAssistantHelper.HeaderText(textIds)));

            foreach (FormattedText formattedText in FineTuningAssistantHelper.TrimmerLines(textIds))
            {
                var trimmerItem = new FineTuningAssistantTrimmerRangeData { Id = formattedText.TextId};
                trimmerItem.SetResourceLabelDelegate(
                    () => this.FormatResourceString(formattedText));
                if (formattedText.Parameters != null)
                {
                    var currentTrimmerRangeSolution = FindTrimmerRangeSolution(trimmerRangeSolutions, formattedText);

                    if (currentTrimmerRangeSolution != null)
                    {
                        // IsEnabled is true unless some cause is FeatureReadOnly. IsNotAdjustable
                        // needs every cause to be FeatureNotAdjustable or null/empty; for example
                        // Left FeatureNotAdjustable and Right null gives true, while Left
                        // LimitReached gives false.
                        trimmerItem.IsEnabled = currentTrimmerRangeSolution.TrimmerPreventionCause.AsEnumerable().All(tpc => tpc != "FeatureReadOnly" || NoInstrumentSelected(tpc));
                        trimmerItem.IsNotAdjustable = currentTrimmerRangeSolution.TrimmerPreventionCause.AsEnumerable().All(tpc => tpc == "FeatureNotAdjustable" || NoInstrumentSelected(tpc));

                        var currentValue = FineTuningAssistantHelper.GetAny(currentTrimmerRangeSolution.CurrentTrimmerValue);
                        var endValue = FineTuningAssistantHelper.GetAny(currentTrimmerRangeSolution.EndTrimmerValue);

                        // A disabled trimmer shows neither a limit nor values, whatever the values
                        // are.
                        if (!trimmerItem.IsEnabled)
                        {
                            trimmerItem.IsLimitReached = default;
                            trimmerItem.ShowSolutionValues = default;
                        }
                        else
                        {
                            // A current value with no end value means the trimmer can go no
                            // further in this direction, unless it is not adjustable at all. If
                            // only the end value is set, or neither is, the flags and keys keep
                            // their defaults.
                            if (!FineTuningAssistantHelper.IsEmpty(currentValue) && FineTuningAssistantHelper.IsEmpty(endValue) && !trimmerItem.IsNotAdjustable)
                            {
                                trimmerItem.IsLimitReached = true;
                                trimmerItem.ShowSolutionValues = false;
                            }
                            else
                            {
                                if (!FineTuningAssistantHelper.IsEmpty(currentValue) && !FineTuningAssistantHelper.IsEmpty(endValue))
                                {
                                    //special case: We need to know the whether this is the last item in the trimmer list. For these items we need to add a suffix
                                    trimmerItem.CurrentValueKey = this.GetTrimmerValueKey(currentTrimmerRangeSolution.TrimmerName, FineTuningAssistantHelper.GetAny(currentTrimmerRangeSolution.CurrentTrimmerValue))
                                        .ConvertToAdvancedNextKey(this.IsAdvancedNext, this.ResourceKeyMapping, this.AdvancedNameKey);

                                    trimmerItem.EndValueKey = this.GetTrimmerValueKey(currentTrimmerRangeSolution.TrimmerName, FineTuningAssistantHelper.GetAny(currentTrimmerRangeSolution.EndTrimmerValue))
                                        .ConvertToAdvancedNextKey(this.IsAdvancedNext, this.ResourceKeyMapping, this.AdvancedNameKey);

                                    // The suffix marks the end value when it is the last entry of
                                    // the trimmer's list, so only EndValueKey gets it.
                                    trimmerItem.EndValueKey += this.GetLastItemSuffix(currentTrimmerRangeSolution.TrimmerName);

                                    trimmerItem.ShowSolutionValues = true;
                                    trimmerItem.IsLimitReached = false;
                                }
                            }
                        }

                        trimmerItem.ToolTipKey = this.GetTrimmerToolTipKey(currentTrimmerRangeSolution.TrimmerName, true);

                        var informationItem = this.GetInformationItem(currentTrimmerRangeSolution, formattedText);

                        // Information items are added one per matched trimmer line, in the order
                        // of the trimmer lines.
                        solutionItem.InformationItems.Add(informationItem);
                    }

                    solutionItem.Items.Add(trimmerItem);
                }
            }

            return solutionItem;
        }

        private static bool NoInstrumentSelected(string feature) => string.IsNullOrEmpty(feature);

        /// <summary>
        /// The command runs only while the solution's IsEnabled is true (null counts as false) and
        /// the shared apply-button state is on; ApplySolution turns that state off.
        /// </summary>
        private UICommand GetApplyCommand(Solution sideSolution, Sideable<TrimmerRangeSolution> usageLoggingInformation)
        {
            return new UICommand(
                () => this.ApplySolution(sideSolution, usageLoggingInformation),
                () => sideSolution.IsEnabled.HasValue && sideSolution.IsEnabled.Value && this.AreApplyButtonsEnabled)
            {
                Id = "ApplyCommandBoth",
                LabelKey = this.ApplyButtonLabelKey
            };
        }

        /// <summary>
        /// Built anew on each read from availableSides.
        /// </summary>
        private Sideable<bool> HasAvailableSides =>
            new Sideable<bool>
            {
                Left = this.availableSides.HasLeft(),
                Right = this.availableSides.HasRight()
            };

        /// <summary>
        /// A side that is not available gets a null description, and so does a side with a null
        /// solution or a null solutions field.
        /// </summary>
        private Sideable<TrimmerRangeSolution> CreateUsageLoggingInformation()
        {
            return new Sideable<TrimmerRangeSolution>()
            {
                Left = new TrimmerRangeSolution()
                {
                    Description = this.availableSides.HasLeft() ? this.solutions?.Left?.Description : null,
                },
                Right = new TrimmerRangeSolution()
                {
                    Description = this.availableSides.HasRight() ? this.solutions?.Right?.Description : null
                },
            };
        }

        /// <summary>
        /// Values count as in sync when they are equal or when either side is null or empty; for
        /// example Left "2" and Right "" is in sync, Left "2" and Right "3" is not. A null
        /// CurrentTrimmerValue also counts as in sync.
        /// </summary>
        private static bool AreTrimmerValuesInSync(TrimmerRangeSolution[] trimmerRangeSolutions)
        {
            return trimmerRangeSolutions
                .All(trs => trs.CurrentTrimmerValue?.Left == trs.CurrentTrimmerValue?.Right || string.IsNullOrEmpty(trs.CurrentTrimmerValue.Left) || string.IsNullOrEmpty(trs.CurrentTrimmerValue.Right));

        }

        /// <summary>
        /// TransientNoiseReduction solutions take the tooltip key without a parameter, so their
        /// LabelKey is null. Other solutions need exactly one parameter named like the trimmer,
        /// otherwise Single throws.
        /// </summary>
        private UIDataItem GetInformationItem(TrimmerRangeSolution trimmerRangeSolution, FormattedText formattedText)
        {
            var parameter = string.Empty;

            string informationItemLabelKey;

            if (FineTuningAssistantHelper.GetAny(this.solutions).Type == "TransientNoiseReduction")
            {
                informationItemLabelKey = this.GetTrimmerToolTipKey(trimmerRangeSolution.TrimmerName, false);
            }
            else
            {
                parameter = formattedText.Parameters.Single(p => p.ParameterName == trimmerRangeSolution.TrimmerName).Parameter;
                informationItemLabelKey = this.GetInformationItemKey(trimmerRangeSolution.TrimmerName);
            }

            return new UIDataItem
            {
                Id = this.ToId(informationItemLabelKey),
                DescriptionKey = informationItemLabelKey,
                LabelKey = !FineTuningAssistantHelper.IsEmpty(parameter)
                    ? parameter.ConvertToAdvancedNextKey(this.IsAdvancedNext, this.ResourceKeyMapping, this.AdvancedNameKey)
                    : null
            };
        }

        /// <summary>
        /// For example "Key" becomes "KeyId", and a null key gives a null id.
        /// </summary>
        private string ToId(string labelKey) => labelKey != null ? labelKey + "Id" : null;

        /// <summary>
        /// The text's label (its solution label key, formatted with the texts of its parameters in their order, as the undo label
        /// takes them) in the current language (no part held it; the header and trimmer lines are labelled so).
        /// </summary>
        private string FormatResourceString(FormattedText formattedText)
        {
            var format = this.phoenixStringResolver.Value.GetString(SolutionBase.GetSolutionLabelKey(formattedText.TextId, formattedText.Parameters));
            // Arguments are ordered by ParameterIndex, so a parameter with index 0 fills {0}
            // whatever its position. Null Parameters gives no arguments, and string.Format then
            // throws if the format has placeholders.
            var values = (formattedText.Parameters ?? Array.Empty<TextParameter>())
                .OrderBy(parameter => parameter.ParameterIndex)
                .Select(parameter => (object)this.phoenixStringResolver.Value.GetString(parameter.Parameter.ConvertToAdvancedNextKey(this.IsAdvancedNext, this.ResourceKeyMapping, this.AdvancedNameKey)))
                .ToArray();
            return string.Format(CultureInfo.CurrentCulture, format, values);
        }

        /// <summary>
        /// Matches the trimmer whose name is one of the line's parameter names; SingleOrDefault
        /// throws if two trimmers match. A TransientNoiseReduction parameter falls back to one of
        /// three trimmer names, since those trimmers carry different names.
        /// </summary>
        private static TrimmerRangeSolution FindTrimmerRangeSolution(TrimmerRangeSolution[] trimmerRangeSolutions, FormattedText formattedText)
        {
            var x = trimmerRangeSolutions.SingleOrDefault(t => formattedText.Parameters.Select(p => p.ParameterName).Contains(t.TrimmerName));
            if (x == null)
            {
                if (formattedText.Parameters.Any(p => p.ParameterName == "TransientNoiseReduction"))
                {
                    return trimmerRangeSolutions.SingleOrDefault(t => t.TrimmerName == "TransientNoiseReductionBinaural" || t.TrimmerName == "TransientNoiseAttenuationBinaural" || t.TrimmerName == "TransientNoiseAttenuation");
                }

            }

            return x;
        }

        private TrimmerRangeSolution[] GetTrimmerRangeSolutionInformation(Solution solution)
        {
            // The trimmer names are replaced on the object the manager returned, and the same
            // array is returned for an aggregate.
            var soluionInformation = this.fineTuningAssistantManager.Value.GetSolutionInformation(this.FittingSessionId, solution.Id);

            if (soluionInformation is TrimmerRangeSolution trimmerRangeSolution)
            {
                if (this.TrimmerNameToStringNameMapping.TryGetValue(trimmerRangeSolution.TrimmerName, out var overwrittenResourceName))
                {
                    trimmerRangeSolution.TrimmerName = overwrittenResourceName;
                }

                // Substitution runs after renaming, so it sees the name from
                // TrimmerNameToStringNameMapping.
                solution.StringKeySubstitution(this.StringKeySubstitutionMapping, trimmerRangeSolution.TrimmerName);

                return new[] { trimmerRangeSolution };
            }

            if (soluionInformation is TrimmerRangeAggregateInformation aggregateInfos)
            {
                // Trimmers with an empty name stay in the returned array, just not renamed.
                aggregateInfos.TrimmerRangeSolutions
                    .Where(tr => !tr.TrimmerName.IsEmpty())
                    .ForEach(a =>
                        {
                            if (this.TrimmerNameToStringNameMapping.TryGetValue(a.TrimmerName, out var overwrittenResourceName))
                            {
                                a.TrimmerName = overwrittenResourceName;
                            }
                        });

                return aggregateInfos.TrimmerRangeSolutions;
            }

            // CreateTrimmerRangeViewModel gets null here and returns null.
            return null;
        }

        private void ApplySolution(Solution solution, Sideable<TrimmerRangeSolution> solutionInformation)
        {
            var solutionId = solution.Id;

            // A copy of the sides, so removing unsupported sides leaves availableSides unchanged.
            var sides = this.availableSides.CopyValueTypeArray().ToList();
            // GetTrimmerPreventionCauses is lazy, so its ArgumentException surfaces here, before
            // the buttons are disabled.
            var trimmerPreventionCauses = this.GetTrimmerPreventionCauses(solutionId).ToArray();

            this.DisableApplyButtons();

            // A side is removed when any trimmer reports FeatureNotSupported on it; for example
            // sides Left and Right, with one trimmer's Right cause FeatureNotSupported, leave only
            // Left. Removing a side twice does nothing more.
            foreach (var col in trimmerPreventionCauses.Select(t => t.Item2))
            {
                foreach (var side in col.StrictSides())
                {
                    var cause = col.Value(side);
                    if (cause == "FeatureNotSupported")
                    {
                        sides.Remove(side);
                    }
                }
            }

            var textIds = FineTuningAssistantHelper.AvailableTextIds(solution, this.BlFeatureNameToUiStringResourceMapping).ToArray();

            (string actionFormattingKey, string[] actionFormatValues) = GetLabelKeyForUndoRedo(FineTuningAssistantHelper.HeaderText(textIds), FineTuningAssistantHelper.TrimmerLines(textIds), trimmerPreventionCauses);

            // The label is built from the reduced sides, and the undo action is created before
            // ApplyFineTuning is called.
            var undoRedoAction = this.GetUndoRedoActionName(actionFormattingKey, sides.ToArray(), actionFormatValues);

            this.undoRedoManager.Value.CreateUndoAction(this.FittingSessionId, undoRedoAction);

            // Only the sides left after removal receive the solution id.
            var applySolution = sides.ToSideable(solutionId);

            var path = UsageLoggingUtility.CreateApplySolutionPath(this.SelectedCategory, this.SelectedTopic, this.SelectedComplaint, this.availableSides, solutionInformation);
            this.fineTuningAssistantManager.Value.ApplyFineTuning(this.FittingSessionId, path, applySolution);
        }

        /// <summary>
        /// Trimmer lines whose first parameter names a trimmer with a LimitReached cause are left
        /// out. For example a header with one parameter and two trimmer lines, one at its limit,
        /// gives the header key extended by 1 and values [header, line]. Each trimmer line needs at
        /// least one parameter, since First throws otherwise.
        /// </summary>
        private (string ActionFormattingKey, string[] ActionFormatValues) GetLabelKeyForUndoRedo(FormattedText headerText, IEnumerable<FormattedText> trimmerLines, IEnumerable<(string, Sideable<string>)> trimmerPreventionCauses)
        {
            var labelKey = SolutionBase.GetSolutionLabelKey(headerText.TextId, headerText.Parameters);

            IEnumerable<string> headerTextItems = headerText.Parameters.OrderBy(parameter => parameter.ParameterIndex).Select((parameter) => parameter.Parameter.ConvertToAdvancedNextKey(
            this.IsAdvancedNext,
            this.ResourceKeyMapping,
            this.AdvancedNameKey));

            var limitReachedTrimmerNames = trimmerPreventionCauses.Where(trimmerPreventionCause => trimmerPreventionCause.Item2.AsEnumerable().Any(cause => cause == "LimitReached")).Select(trimmerPreventionCause => trimmerPreventionCause.Item1);

            List<string> trimmerLineParameters =
                trimmerLines.Where(trimmerLine => !limitReachedTrimmerNames.Contains(trimmerLine.Parameters.First().ParameterName))
                .SelectMany(p => p.Parameters.Select((pr) => pr.Parameter.ConvertToAdvancedNextKey(
            this.IsAdvancedNext,
            this.ResourceKeyMapping,
            this.AdvancedNameKey))).ToList();

            // The label is extended only when at least one trimmer line remains, by the number of
            // its parameters.
            if (trimmerLineParameters.Any())
            {
                labelKey = FineTuningAssistantHelper.ExtendLabelWithUndoRedoParameters(labelKey, trimmerLineParameters.Count);
            }

            // Header values come first, then trimmer values, in the order of the trimmer lines.
            return (labelKey, headerTextItems.Concat(trimmerLineParameters).ToArray());
        }

        /// <summary>
        /// An iterator: nothing is fetched until enumeration, and an unsupported information type
        /// throws at that point.
        /// </summary>
        private IEnumerable<(string, Sideable<string>)> GetTrimmerPreventionCauses(string solutionId)
        {
            var soluionInformation = this.fineTuningAssistantManager.Value.GetSolutionInformation(this.FittingSessionId, solutionId);

            if (soluionInformation is TrimmerRangeAggregateInformation aggregateInfos)
            {
                foreach (var trimmerInfo in aggregateInfos.TrimmerRangeSolutions)
                {
                    yield return (trimmerInfo.TrimmerName, trimmerInfo.TrimmerPreventionCause);
                }
            } else

            if (soluionInformation is TrimmerRangeSolution aggregateInformation)
            {
                yield return (aggregateInformation.TrimmerName, aggregateInformation.TrimmerPreventionCause);
            }
            else
            {
                throw new ArgumentException("Type of SolutionInformation not supported", nameof(solutionId));
            }

        }

        private string ApplyButtonLabelKey
        {
            get
            {
                var labelKey = "String.FineTuningAssistant.ApplyCommand.Label";

                // With exactly one side, the label names that side through
                // SideHeaderUpperFormatKey; with none or two, it stays the generic key.
                if (this.availableSides.Length == 1)
                {
                    labelKey = string.Format(this.SideHeaderUpperFormatKey, this.availableSides.AsEnumerable().Single());
                }

                return labelKey;
            }
        }

        /// <summary>
        /// ApplySolution calls this on every apply, so a derived class has to override it.
        /// </summary>
        protected virtual string GetUndoRedoActionName(string actionFormattingKey, StrictSide[] sides, params string[] p)
        {
            throw new InvalidOperationException(
                $"No undo redo action name available for {nameof(TrimmerRangeViewModelFactoryBase)}. Use specialized Solution instance");
        }

        private string GetWarning(HierarchicalUIData solutionContent)
        {
            if (!this.conditionCatalog.Value.TryGetCondition(HasNoiseManagementAvailableName, out var hasNmAvailableCondition))
            {
                throw new ArgumentException("The expected condition was not found in the condition catalog");
            }

            if (!this.conditionCatalog.Value.TryGetCondition(IsNoiseManagementOffName, out var isNmOffCondition))
            {
                throw new ArgumentException("The expected condition was not found in the condition catalog");
            }

            // Both conditions are invoked with null and read as flags.
            var hasNmAvailable = hasNmAvailableCondition(null);
            var isNmOff = isNmOffCondition(null);

            // Any disabled item with noise management available but off gives the
            // NoiseManagementOff key.
            if (solutionContent.Items.Cast<HierarchicalUIData>().Any(i => !i.IsEnabled) && hasNmAvailable && isNmOff)
            {
                return NoiseManagementOff.ConvertToAdvancedNextKey(this.IsAdvancedNext, this.ResourceKeyMapping, this.AdvancedNameKey);
            }

            // All items disabled (which also holds when there are no items) with noise management
            // unavailable and off gives NoiseManagementUnavailable; otherwise there is no warning.
            if (solutionContent.Items.Cast<HierarchicalUIData>().All(i => !i.IsEnabled) && !hasNmAvailable && isNmOff)
            {
                return NoiseManagementUnavailable;
            }

            return string.Empty;
        }
    }
}
