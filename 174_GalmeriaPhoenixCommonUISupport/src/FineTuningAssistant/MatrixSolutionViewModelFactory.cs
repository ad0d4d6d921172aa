/*
 * Builds the fine-tuning-assistant UI data for a solution that changes a per-side gain matrix and
 * an output-limit vector. CreateSolution fetches each side's GainAndMpoInfo from the fine-tuning
 * assistant manager and reads level and frequency axes from a gain matrix trimmer. It stacks the
 * output-limit vector above the row-reversed gain matrix and turns that combined matrix into a
 * headered info table, a graph-highlight callback and three apply commands. The HF cut-off warning
 * is queried from the trimmer grid service only when a checked output-limit cell is nonzero.
 * Derived classes must supply the trimmer name, header names and graph highlighting, because the
 * base members throw.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Abstract base for matrix solutions. CreateSolution reaches GainTrimmerName through
    /// GetGridDimensions, so CreateSolution only completes on a subclass that overrides
    /// GainTrimmerName, both header-name methods and ShowHighlightedGraph.
    /// </summary>
    public abstract class MatrixSolutionViewModelFactory : SolutionBase
    {
        private readonly bool isSolutionCombinedWithOtherSolution;
        /// <summary>
        /// Per-side solutions. Either side may be null, and a null side produces no content, no
        /// info matrix and no combined matrix.
        /// </summary>
        private readonly Sideable<Solution> solutions;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IProgramManager> programManager;
        private readonly TrimmerBasedGridService trimmerBasedGridService;
        /// <summary>
        /// Resource key of the format string applied to positive cell values in
        /// GetMatrixSignedValue.
        /// </summary>
        private const string PositiveMatrixValueFormatKey = "String.FineTuningAssistant.MatrixData.Format(Value)";

        protected MatrixSolutionViewModelFactory(
            string fittingSessionId,
            StrictSide[] availableSides,
            Category selectedCategory,
            Topic selectedTopic,
            Complaint selectedComplaint,
            Sideable<Solution> solutions,
            bool isSolutionCombinedWithOtherSolution,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IFineTuningAssistantManager> fineTuningAssistantManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IProgramManager> programManager,
            TrimmerBasedGridService.Factory trimmerBasedGridService)
            : base(
                  fittingSessionId,
                  availableSides,
                  selectedCategory,
                  selectedTopic,
                  selectedComplaint,
                  fineTuningAssistantManager,
                  undoRedoManager,
                  eventAggregator)
        {
            this.solutions = solutions;
            this.isSolutionCombinedWithOtherSolution = isSolutionCombinedWithOtherSolution;
            this.trimmerManager = trimmerManager;
            this.stringResolver = stringResolver;
            this.programManager = programManager;
            // Only a left-side grid service is created. It is later queried with the active
            // program to pick the HF cut-off warning for the whole solution.
            this.trimmerBasedGridService = trimmerBasedGridService.Invoke(StrictSide.Left);
        }

        /// <summary>
        /// Called with a null range to clear a side's highlight, and with a range from
        /// GetGraphSelectionRange to show one. Subclasses must override it.
        /// </summary>
        protected virtual void ShowHighlightedGraph(StrictSide side, PhoenixRange range, Solution solution = null)
        {
            throw new InvalidOperationException("Not available for MatrixSolutionViewModelFactory. Use specialized class instance");
        }

        public override FineTuningAssistantSolutionUIData CreateSolution()
        {
            // Apply buttons are enabled and the data-changed subscription is made on each call,
            // before any matrix data is read.
            this.EnableApplyButtons();
            this.SubscribeToEvent<FineTuningAssistantDataChangedEvent>(this.OnFineTuningAssistantDataChanged);

            // Evaluated once here and captured by the both-sides can-execute lambda. A null
            // IsEnabled on either side counts as not executable, like false.
            bool canExecuteBothSides = (this.IsSideAvailable(StrictSide.Left, StrictSide.Right)
                && this.solutions.Left?.IsEnabled != null
                && this.solutions.Right?.IsEnabled != null
                && this.solutions.Left.IsEnabled.Value
                && this.solutions.Right.IsEnabled.Value);

            Sideable<string> solutionIds = ExtractSolutionIds(this.solutions);
            Sideable<string> solutionActionIds = ExtractActionIds(this.solutions);

            // The tuple holds Item1 = grid levels, Item2 = grid frequencies, Item3 = band
            // frequencies and Item4 = per-side GainAndMpoInfo.
            var info = this.GetMatrixSolutionInformation(solutionIds);
            // The gain rows are reversed before stacking, so the combined matrix holds the
            // output-limit row first, then the gain rows in reversed order. For example, 3 levels
            // and 4 frequencies give a 4x4 matrix per side. A side with no solution id gets null.
            var combinedMpoAndGainMatrix = new Sideable<double[][]>
            {
                Left = solutionIds.Left != null ? this.ConcatenateVectorWithMatrix(info.Item4.Left.DeltaMpo, info.Item4.Left.DeltaGain?.Reverse().ToArray(), info.Item1, info.Item2) : null,
                Right = solutionIds.Right != null ? this.ConcatenateVectorWithMatrix(info.Item4.Right.DeltaMpo, info.Item4.Right.DeltaGain?.Reverse().ToArray(), info.Item1, info.Item2) : null,
            };

            // Column index 2 is the only column checked for a nonzero output-limit change. Every
            // combined row must therefore have at least three entries. A side without a matrix
            // is not enumerated.
            var isAnyMatrixDefinedForMpo = combinedMpoAndGainMatrix
                .AsEnumerable()
                .Any(row => row.Any(column => column[2] != 0));

            // Both flags stay false unless some checked output-limit cell is nonzero. In that case
            // the active program of this fitting session is queried.
            var isFrequencyLoweringHfCutoffEnabled = false;
            var isBiModalHfCutOffEnabled = false;
            if (isAnyMatrixDefinedForMpo)
            {
                var activeProgram = this.programManager.Value.GetActiveProgram(this.FittingSessionId);
                isFrequencyLoweringHfCutoffEnabled = this.trimmerBasedGridService.IsFrequencyLoweringHfCutoffEnabled(activeProgram);
                isBiModalHfCutOffEnabled = this.trimmerBasedGridService.IsBiModalHfCutOffEnabled(activeProgram);
            }

            var solutionContent = new Sideable<HierarchicalUIData>();
            var infoCommand = new Sideable<HeaderedMatrixData>();
            var infoCommandId = new Sideable<string>();
            // Content is built only for sides whose solution is non-null. The info matrix is built
            // only for sides whose solution is explicitly enabled.
            foreach (var availableSide in this.solutions.StrictSides())
            {
                var currentSolution = this.solutions.Value(availableSide);

                if (currentSolution != null)
                {
                    var hierarchicalSolutionUiData = new HierarchicalUIData
                    {
                        Id = currentSolution.Id,
                    };
                    // Adds one UI item per text id of the solution, with the text id as item id.
                    hierarchicalSolutionUiData.Items.AddRange(currentSolution.TextIds.Select(textId => new UIDataItem
                    {
                        Id = textId.TextId, LabelKey = GetSolutionLabelKey(textId.TextId),
                    }));
                    solutionContent.Assign(availableSide, hierarchicalSolutionUiData);

                    // IsEnabled null or false leaves the info command id and matrix for this side
                    // unassigned, so that side shows no info table.
                    if (currentSolution.IsEnabled is true)
                    {
                        infoCommandId.Assign(availableSide, currentSolution.Id);
                        infoCommand.Assign(availableSide, this.CreateInfoCommand(info.Item2, info.Item1, combinedMpoAndGainMatrix.Value(availableSide)));
                    }
                }
            }

            var result = new FineTuningAssistantMatrixSolutionUIData
            {
                SolutionContent = solutionContent,
                ItemVisibilityChange = showGraph =>
                {
                    // True highlights the affected frequency range on each side with a matrix.
                    // False clears every available side by passing a null range.
                    if (showGraph)
                    {
                        // The band frequencies (Item3) are passed as crossover frequencies,
                        // because the selection range reads band edges rather than center
                        // frequencies.
                        this.ShowGraphSelectionOnAvailableSides(this.solutions, combinedMpoAndGainMatrix, info.Item1, info.Item3);
                    }
                    else
                    {
                        this.availableSides.ForEach(s => this.ShowHighlightedGraph(s, null, null));
                    }
                },
                InfoCommand = new SideableHeaderedMatrixData
                {
                    Ids = infoCommandId,
                    Left = infoCommand.Left,
                    Right = infoCommand.Right,
                },
                ApplyBothSidesCommand = new UICommand(
                    () => this.ExecuteApplySolution(
                        solutionIds,
                        solutionActionIds,
                        new[] { StrictSide.Left, StrictSide.Right },
                        info.Item4),
                    () => canExecuteBothSides && AreApplyButtonsEnabled,
                    () => true)
                {
                    // Applies both sides at once with the full id sets. The side commands below
                    // pass only their own side's ids through ExtractSide.
                    Id = "ApplyCommandBoth",
                    LabelKey = "String.FineTuningAssistant.ApplyCommand.Label",
                },
                ApplyLeftSideCommand = new UICommand(
                    () => this.ExecuteApplySolution(
                        ExtractSide(solutionIds, StrictSide.Left),
                        ExtractSide(solutionActionIds, StrictSide.Left),
                        new[] { StrictSide.Left },
                        info.Item4),
                    () => this.IsSideAvailable(StrictSide.Left) &&
                        this.solutions.Left?.IsEnabled is true &&
                        this.AreApplyButtonsEnabled,
                    () => true)
                {
                    Id = "ApplyCommandLeft",
                    LabelKey = string.Format(SideHeaderUpperFormatKey, StrictSide.Left.ToString()),
                },
                ApplyRightSideCommand = new UICommand(
                    () => this.ExecuteApplySolution(
                        ExtractSide(solutionIds, StrictSide.Right),
                        ExtractSide(solutionActionIds, StrictSide.Right),
                        new[] { StrictSide.Right },
                        info.Item4),
                    () => this.IsSideAvailable(StrictSide.Right) &&
                        this.solutions.Right?.IsEnabled is true &&
                        this.AreApplyButtonsEnabled,
                    () => true)
                {
                    Id = "ApplyCommandRight",
                    LabelKey = string.Format(SideHeaderUpperFormatKey, StrictSide.Right.ToString()),
                },
                IsSolutionCombinedWithOtherType = this.isSolutionCombinedWithOtherSolution,
                Priority = this.solutions.Left?.Priority ?? this.solutions.Right?.Priority,
                HighFrequencyCutOffWarningLabelKey = GetHfCutOffWarningLabelKey(isFrequencyLoweringHfCutoffEnabled, isBiModalHfCutOffEnabled),
            };

            return result;
        }

        /// <summary>
        /// Frequency lowering takes precedence. When both are enabled only its warning is shown,
        /// and null means no warning.
        /// </summary>
        private static string GetHfCutOffWarningLabelKey(bool isFrequencyLoweringHfCutoffEnabled, bool isBiModalHfCutoffEnabled)
        {
            if (isFrequencyLoweringHfCutoffEnabled)
            {
                return "String.FineTuningAssistant.FrequencyLoweringHfCutOffWarning.Label";
            }

            if (isBiModalHfCutoffEnabled)
            {
                return "String.FineTuningAssistant.BimodalHfCutOffWarning.Label";
            }

            return null;
        }

        /// <summary>
        /// Grid axes come from the trimmer. Solution details come per side from the fine-tuning
        /// assistant manager.
        /// </summary>
        private (double[], double[], double[], Sideable<GainAndMpoInfo>) GetMatrixSolutionInformation(Sideable<string> solutionIds)
        {
            var info = new Sideable<GainAndMpoInfo>();

            // get grid dimensions from any trimmer, since all of them share the same dimensions
            var gridDimensions = this.GetGridDimensions();

            // When both sides share one solution id, the information is fetched once and the same
            // object is used for both sides. This branch uses a direct cast, which throws for
            // another type, while the branch below uses `as` and yields null.
            if (solutionIds.Left != null && solutionIds.Left == solutionIds.Right)
            {
                var sharedSolution = (GainAndMpoInfo)this.fineTuningAssistantManager.Value.GetSolutionInformation(this.FittingSessionId, solutionIds.Left);
                info.Left = sharedSolution;
                info.Right = sharedSolution;
            }
            else
            {
                info.Left = solutionIds.Left != null ? this.fineTuningAssistantManager.Value.GetSolutionInformation(this.FittingSessionId, solutionIds.Left) as GainAndMpoInfo : null;
                info.Right = solutionIds.Right != null ? this.fineTuningAssistantManager.Value.GetSolutionInformation(this.FittingSessionId, solutionIds.Right) as GainAndMpoInfo : null;
            }

            return (gridDimensions.Item1, gridDimensions.Item2, gridDimensions.Item3, info);
        }

        /// <summary>
        /// Builds a gain trimmer path from the first available side and the current program slot.
        /// Single() throws unless exactly one matrix trimmer matches, and First() throws if no side
        /// is available.
        /// </summary>
        private (double[], double[], double[]) GetGridDimensions()
        {
            // get grid dimensions from any trimmer, since all of them share the same dimensions
            var trimmerPath = TrimmerPath.Create(
                SystemPart.System,
                this.availableSides.First(),
                ProgramSlot.Current,
                "Gain",
                this.GainTrimmerName);
            string[] gainTrimmerPaths = this.trimmerManager.Value.QueryTrimmerPaths(this.FittingSessionId, trimmerPath);
            var gainTrimmer = this.trimmerManager.Value.GetMatrixTrimmers(this.FittingSessionId, gainTrimmerPaths).Single();
            return (gainTrimmer.Grid.Levels, gainTrimmer.Grid.Frequencies, gainTrimmer.Grid.BandFrequencies);
        }

        /// <summary>
        /// Row headers carry their index as RowId. Column header count follows the number of center
        /// frequencies. Cells are flattened row by row with only a RowId, so a cell's column is
        /// given by its order within the row.
        /// </summary>
        private HeaderedMatrixData CreateInfoCommand(double[] centerFrequencies, double[] inputLevels, double[][] combinedMpoAndGainMatrix) => new()
        {
            RowHeaders = new UICollection<HeaderViewModel>(this.GetMatrixRowHeaderNames(inputLevels).Select((rowName, idx) => new HeaderViewModel
            {
                RowId = idx,
                Value = rowName,
            })),
            ColumnHeaders = new UICollection<HeaderViewModel>(this.GetMatrixCollapsedColumnHeaderNames(centerFrequencies.Length).Select(columnHeaderName => new HeaderViewModel
            {
                Value = columnHeaderName,
            })),
            Items = new UICollection<CellViewModel>(combinedMpoAndGainMatrix.SelectMany((row, rowId) => row.Select((value, colId) => new CellViewModel
            {
                Value = this.GetMatrixTrimmerValue(value),
                RowId = rowId,
            }))),
        };

        /// <summary>
        /// Returns rowCount + 1 rows. Row 0 is the vector, and rows 1..n are the matrix rows taken
        /// by index. A null vector or a null matrix is replaced with zero rows of colCount. For
        /// example, 3 levels, 4 frequencies and a null vector give a first row of four zeros. A
        /// null inputLevels yields null, and that side is skipped later.
        /// </summary>
        private double[][] ConcatenateVectorWithMatrix(double[] vector, double[][] matrix, double[] inputLevels, double[] centerFrequencies)
        {
            if (inputLevels is null)
            {
                return null;
            }

            var rowCount = inputLevels.Length;
            var colCount = centerFrequencies.Length;
            var result = new double[1 + rowCount][];
            result[0] = vector ?? new double[colCount];
            for (int rowIt = 0; rowIt < rowCount; rowIt++)
            {
                // The matrix rows are placed by reference, not copied.
                result[rowIt + 1] = matrix?[rowIt] ?? new double[colCount];
            }

            return result;
        }

        /// <summary>
        /// Name of the gain matrix trimmer used to read grid dimensions. It must be overridden.
        /// </summary>
        protected virtual string GainTrimmerName => throw new InvalidOperationException("Not available for MatrixSolutionViewModelFactory. Use specialized class instance");

        /// <summary>
        /// Supplies the info table's row header texts. Each returned name becomes one row header,
        /// indexed by its position.
        /// </summary>
        protected virtual string[] GetMatrixRowHeaderNames(double[] levels) => throw new InvalidOperationException("Not available for MatrixSolutionViewModelFactory. Use specialized class instance");

        /// <summary>
        /// Supplies one column header text per column, given the number of center frequencies.
        /// </summary>
        protected virtual string[] GetMatrixCollapsedColumnHeaderNames(int columnsCount) => throw new InvalidOperationException("Not available for MatrixSolutionViewModelFactory. Use specialized class instance");

        /// <summary>
        /// Zero shows as an empty cell. NaN also fails the "&gt; 0" comparison, so it is blank as
        /// well. For example, -2.5 gives "-2.5" and 3 goes through the positive format.
        /// </summary>
        private string GetMatrixTrimmerValue(double value)
        {
            if (!(Math.Abs(value) > 0))
            {
                return string.Empty;
            }

            return this.GetMatrixSignedValue(value);
        }

        private string GetMatrixSignedValue(double value)
        {
            if (value < 0)
            {
                // Negative values already carry their minus sign, so the culture-invariant text is
                // used as is.
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            // Positive values use a localized format string, filled with invariant culture so the
            // number's digits don't depend on the UI culture.
            var positiveValueFormat = this.stringResolver.Value.GetString(PositiveMatrixValueFormatKey);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, positiveValueFormat, value);
        }

        /// <summary>
        /// Sides without a combined matrix are skipped and keep their current highlight. Disabled
        /// solutions are passed a null range, which clears the highlight while still identifying
        /// the solution.
        /// </summary>
        private void ShowGraphSelectionOnAvailableSides(Sideable<Solution> solution, Sideable<double[][]> combinedMpoAndGainMatrix, double[] levels, double[] crossoverFrequencies)
        {
            foreach (var side in this.availableSides)
            {
                if (combinedMpoAndGainMatrix.Value(side) != null)
                {
                    var selectionRange = GetGraphSelectionRange(combinedMpoAndGainMatrix.Value(side), levels, crossoverFrequencies);
                    var sideSolution = solution.Value(side);
                    if (sideSolution.IsEnabled is true)
                    {
                        this.ShowHighlightedGraph(side, selectionRange, sideSolution);
                    }
                    else
                    {
                        this.ShowHighlightedGraph(side, null, sideSolution);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the leftmost and rightmost columns with a nonzero value across all rows, and a
        /// tick mark for each row with any nonzero value. For example, rows [0,0,2,0] and
        /// [0,1.5,0,0] with levels [50,65,80] give ticks {0, 80}, From = crossoverFrequencies[1]
        /// and To = crossoverFrequencies[3].
        /// </summary>
        private static PhoenixRange GetGraphSelectionRange(double[][] combinedMpoAndGainMatrix, double[] inputLevels, double[] crossoverFrequencies)
        {
            int firstNonZeroIndex = -1;
            int lastNonZeroIndex = -1;
            var listTickMarks = new List<double>();
            // Sorted descending so that the row-reversed gain rows line up with their input
            // levels.
            var descendingInputLevels = inputLevels.OrderByDescending(d => d).ToArray();
            for (int i = 0; i < combinedMpoAndGainMatrix.Length; i++)
            {
                var currentRow = combinedMpoAndGainMatrix[i];
                if (currentRow is not null)
                {
                    // Values are truncated toward zero first, so any value with magnitude below 1,
                    // such as 0.9 or -0.4, counts as zero and adds neither a tick mark nor a
                    // column.
                    if (currentRow.Any(x => (int)x != 0))
                    {
                        if (i != 0)
                        {
                            listTickMarks.Add(descendingInputLevels[i - 1]);
                        }
                        else
                        {
                            listTickMarks.Add(0);
                        }
                    }

                    for (int j = 0; j < currentRow.Length; j++)
                    {
                        var currentColumn = currentRow[j];
                        if ((int)currentColumn != 0)
                        {
                            // Column bounds are tracked across all rows together, so the range
                            // spans the union of every row's nonzero columns.
                            if (firstNonZeroIndex == -1 || j < firstNonZeroIndex)
                            {
                                firstNonZeroIndex = j;
                            }

                            if (lastNonZeroIndex == -1 || j > lastNonZeroIndex)
                            {
                                lastNonZeroIndex = j;
                            }
                        }
                    }
                }
            }

            // Row 0 of the combined matrix is the output-limit vector and rows 1..n are gain rows,
            // so row i maps to descendingInputLevels[i - 1] and row 0 gets a tick mark of 0. "To"
            // reads crossoverFrequencies at lastNonZeroIndex + 1, so band edges are expected to
            // outnumber matrix columns by one. When every cell truncates to zero both indices stay
            // at -1 and no range is returned, which clears the highlight.
            if (firstNonZeroIndex == -1)
            {
                return null;
            }

            return new PhoenixRange
            {
                From = crossoverFrequencies[firstNonZeroIndex],
                To = crossoverFrequencies[lastNonZeroIndex + 1],
                ZLevels = listTickMarks,
            };
        }
    }
}
