using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.CommonUI.Curves.AdjustmentCurves;
using MemoryDataManager = Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.CommonUI.Support.DataLogging
{
    /// <summary>
    /// Contains common logic for the <see cref="SoundEqualizerDetailsViewModel"/> and
    /// the <see cref="SoundEqualizerCompareViewModel"/>.
    /// </summary>
    public abstract class SoundEqualizerViewModelBase : PhoenixViewModelBase, IDataLoggingUsageLogging, IContentAware
    {
        /// <summary>
        /// The name of the tool.
        /// </summary>
        protected string toolName;

        /// <summary>
        /// Gets the sound equalizer value, coming from MemoryData, that are used to show current settings.
        /// </summary>
        /// <returns>Sound equalizer value, <see langword="null"/> if not found</returns>
        protected abstract Sideable<MemoryDataManager.SoundEqualizerData[]> GetSoundEqualizerData();

        /// <summary>
        /// Are the sound equalizer details available
        /// </summary>
        /// <returns>True if available else false</returns>
        protected abstract bool IsToolAvailable();

        /// <summary>
        /// Get the description for the program
        /// </summary>
        /// <param name="program">Program to get</param>
        /// <returns>The description</returns>
        protected abstract string GetProgramDescription(ProgramSlot program);

        /// <summary>
        /// Get the program label for the program <paramref name="programTemplate"/> and <paramref name="rationale"/>.
        /// </summary>
        /// <param name="program">The program</param>
        /// <param name="programTemplate">The program template</param>
        /// <param name="rationale">The rationale</param>
        /// <returns>The program label</returns>
        protected abstract string GetProgramSlotLabel(ProgramSlot program, ProgramTemplate programTemplate, Rationale rationale);

        /// <summary>
        /// Gets the graphic id for current selected program index
        /// </summary>
        /// <param name="programNumber">The program number</param>
        /// <returns>The graphic id</returns>
        protected abstract string GetProgramGraphicId(int programNumber);

        /// <summary>
        /// Updates the program content
        /// </summary>
        protected abstract void UpdateCombinedPrograms();

        /// <summary>
        /// Setup axis
        /// </summary>
        protected abstract void SetupAxisConfiguration();

        /// <summary>
        /// Gets the name of the tool.
        /// </summary>
        /// <value>The tool name.</value>
        public string Name
        {
            get { return toolName; }
        }

        /// <summary>
        /// The lazy program info provider instance.
        /// </summary>
        protected readonly Lazy<IProgramInfoProvider> programInfoProvider;

        /// <summary>
        /// Currently active program slot
        /// </summary>
        private ProgramSlot ActiveProgramIndex { get; set; }

        /// <summary>
        /// The sound equalizer values.
        /// </summary>
        private Sideable<MemoryDataManager.SoundEqualizerData[]> soundEqualizerValues;

        /// <summary>
        /// Contains graph values for the top graph
        /// </summary>
        protected internal Sideable<List<string>> TopGraphLabelValues { get; } = new Sideable<List<string>>();

        /// <summary>
        /// Contains graph values for the bottom graph
        /// </summary>
        protected internal Sideable<List<string>> BottomGraphLabelValues { get; } = new Sideable<List<string>>();

        /// <summary>
        /// Event raised when <see cref="IsEnabled"/> has changed.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public event EventHandler IsEnabledChanged = delegate { };

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundEqualizerViewModelBase"/> class.
        /// </summary>
        /// <param name="programInfoProvider">The program info provider used to get program information</param>
        /// <param name="viewModelSupport">The viewmodel support.</param>
        protected SoundEqualizerViewModelBase(Lazy<IProgramInfoProvider> programInfoProvider, IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            this.programInfoProvider = programInfoProvider;
        }

        /// <summary>
        /// Initializes the program commands collection for the specified <paramref name="side"/>.
        /// </summary>
        /// <param name="side">The side</param>
        /// <param name="programCommands">The command collections.</param>
        protected virtual void InitializeProgramsCommandCollection(StrictSide side, List<UICommand> programCommands)
        {
            // Left programs keep their given order while the right list is reversed in place, so
            // the caller's list is changed for the right side. Both sides reach this method
            // separately, once each, from InitializePrograms.
            if (side == StrictSide.Left)
            {
                LeftPrograms.Reset(programCommands);
            }
            else
            {
                // List.Reverse mutates programCommands itself; a caller that reuses the list after
                // this call sees it in reversed order.
                programCommands.Reverse();
                RightPrograms.Reset(programCommands);
            }
        }

        /// <summary>
        /// Gets the type of the graph points for the top graph.
        /// </summary>
        protected virtual string GetTopCurveType()
        {
            return "VolumeControlLoggingTop";
        }

        /// <summary>
        /// Gets the type of the graph points for the bottom graph.
        /// </summary>
        protected virtual string GetBottomCurveType()
        {
            return "VolumeControlLoggingBottom";
        }

        /// <summary>
        /// Gets curves for the top right graph
        /// </summary>
        public UICollection<Curve> TopRightCurves
        {
            get { return GetBackingValue<UICollection<Curve>>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets curves for the bottom right graph
        /// </summary>
        public UICollection<Curve> BottomRightCurves
        {
            get { return GetBackingValue<UICollection<Curve>>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets curves for the top left graph
        /// </summary>
        public UICollection<Curve> TopLeftCurves
        {
            get { return GetBackingValue<UICollection<Curve>>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets curves for the bottom left graph
        /// </summary>
        public UICollection<Curve> BottomLeftCurves
        {
            get { return GetBackingValue<UICollection<Curve>>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets graph axis data for the top left and right graph
        /// </summary>
        public GraphAxisData TopLeftXAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets graph axis data for the bottom left and right graph
        /// </summary>
        public GraphAxisData BottomLeftXAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets top right graph axis data for the top right graph
        /// </summary>
        public GraphAxisData TopRightXAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets graph axis data for the bottom right graph
        /// </summary>
        public GraphAxisData BottomRightXAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets graph axis data for the top graph
        /// </summary>
        public GraphAxisData TopYAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets Y axis data for the bottom graph
        /// </summary>
        public GraphAxisData BottomYAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the program contents
        /// </summary>
        public UICommandCollection LeftPrograms
        {
            get { return GetBackingValue<UICommandCollection>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the program contents
        /// </summary>
        public UICommandCollection RightPrograms
        {
            get { return GetBackingValue<UICommandCollection>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets name of the left program that matches the <see cref="ActiveProgramIndex"/>
        /// </summary>
        public string LeftProgramName
        {
            get { return GetBackingValue<string>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets name of the right program that matches the <see cref="ActiveProgramIndex"/>
        /// </summary>
        public string RightProgramName
        {
            get { return GetBackingValue<string>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [left graph available]
        /// </summary>
        public bool LeftGraphAvailable
        {
            get { return GetBackingValue<bool>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [right graph available]
        /// </summary>
        public bool RightGraphAvailable
        {
            get { return GetBackingValue<bool>(); }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets indication whether the view that shows this viewmodel's contents is shown to the user
        /// </summary>
        public bool HasContentToShow => IsToolAvailable();

        /// <summary>
        /// Gets whether the screen section is enabled.
        /// </summary>
        public bool IsEnabled => true;

        /// <summary>
        /// Changes the language for this viewmodel.
        /// </summary>
        [LanguageChangeAware]
        private void ChangeLanguage()
        {
            UpdateProgramName();
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                SetGraphLabels(side);
            }
        }

        /// <summary>
        /// The init.
        /// </summary>
        public override void Initialize()
        {
            TopLeftCurves = new UICollection<Curve>();
            TopRightCurves = new UICollection<Curve>();
            BottomLeftCurves = new UICollection<Curve>();
            BottomRightCurves = new UICollection<Curve>();

            TopGraphLabelValues.Left = new List<string>();
            TopGraphLabelValues.Right = new List<string>();
            BottomGraphLabelValues.Left = new List<string>();
            BottomGraphLabelValues.Right = new List<string>();

            LeftPrograms = new UICommandCollection();
            RightPrograms = new UICommandCollection();

            // The collections must exist before base initialization and before data is loaded,
            // since label and curve updates write into them without null checks.
            base.Initialize();

            SetupAxis();

            // Without content the axes are set up but the curves stay empty and the program lists
            // stay empty.
            if (!HasContentToShow)
            {
                return;
            }

            InitializeWithNewData();
        }

        /// <summary>
        /// Called when [instrument settings requery suggested].
        /// </summary>
        /// <param name="eventData">The event data.</param>
        protected override void OnInstrumentSettingsRequerySuggested(Application.ApplicationCore.InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // A settings change reloads all data and resets the selection to program E.
            if (!IsToolAvailable())
            {
                return;
            }

            InitializeWithNewData();
        }

        /// <summary>
        /// Update the graph with new values.
        /// </summary>
        /// <param name="side">On which side, left or right, to do the update</param>
        protected virtual void SetGraphLabels(StrictSide side)
        {
            // The format string is fetched on every call, so a language change picks up the new
            // pattern when ChangeLanguage calls this again.
            var valueFormatString = GetLocalizedString("String.DataLogging.SoundEqualizer.Graph.Format(Value)");
            // Empty labels stay empty instead of being formatted, so a bar that belongs to the
            // other graph shows no text. The Select is lazy and is re-evaluated against the
            // current label list whenever the axis enumerates it.
            GetTopXAxis(side).LabelsSource = TopGraphLabelValues.Value(side).Select(labelValue => new Tuple<string>(string.IsNullOrEmpty(labelValue) ? labelValue : string.Format(valueFormatString, labelValue)));
            GetBottomXAxis(side).LabelsSource = BottomGraphLabelValues.Value(side).Select(labelValue => new Tuple<string>(string.IsNullOrEmpty(labelValue) ? labelValue : string.Format(valueFormatString, labelValue)));
        }

        /// <summary>
        /// Update program names that are displayed on the popup button above each graph
        /// </summary>
        protected void UpdateProgramName()
        {
            // Set the program display string for the active program.
            Sideable<string> progamName = new Sideable<string>();
            // With no data at all both names are cleared and the command check states are left as
            // they were.
            if (soundEqualizerValues == null || !soundEqualizerValues.Any())
            {
                LeftProgramName = null;
                RightProgramName = null;
                return;
            }

            // Only sides present in the data are visited, so a side without data keeps a null
            // program name.
            foreach (StrictSide side in soundEqualizerValues.StrictSides())
            {
                // Set the description for the program.
                var sideData = GetDataForProgram(ActiveProgramIndex).Value(side);
                // A program missing on this side leaves its name null, but the check marks below
                // are still updated.
                if (sideData != null)
                {
                    progamName.Assign(side, programInfoProvider.Value.GetProgramDisplayString(ActiveProgramIndex, sideData.ProgramTemplate, sideData.Rationale));
                }

                foreach (var programCommand in (side == StrictSide.Left ? LeftPrograms : RightPrograms).Cast<UICommand>())
                {
                    // Exactly the command whose id matches the active program is checked; all
                    // others are unchecked, so selection stays exclusive per side.
                    programCommand.IsChecked = programCommand.Id == GetProgramCmdId(ActiveProgramIndex);
                }
            }

            // Set the program display strings.
            LeftProgramName = progamName.Left;
            RightProgramName = progamName.Right;
        }

        /// <summary>
        /// Get the id for the program command
        /// </summary>
        /// <param name="program">Program</param>
        /// <returns>Unique id</returns>
        protected internal static string GetProgramCmdId(ProgramSlot program)
        {
            return $"DataLoggingConfiguration.SelectProgram.{program}";
        }

        /// <summary>
        /// Initialize the UI based on fetching new data from DataLogging
        /// </summary>
        private void InitializeWithNewData()
        {
            // The order matters: data must be loaded before the active program is reset, and
            // programs must be built before curves, because both read soundEqualizerValues and
            // ActiveProgramIndex.
            soundEqualizerValues = GetSoundEqualizerData();

            // Every reload starts from program slot E, even if the user had picked another program
            // before the settings changed.
            ActiveProgramIndex = ProgramSlot.E;

            InitializePrograms();

            InitializeCurves();
        }

        /// <summary>
        /// Initialize program UI
        /// </summary>
        private void InitializeCurves()
        {
            var soundEqualizerProgramValue = GetDataForProgram(ActiveProgramIndex);
            Sideable<bool?> hasDataForSide = new Sideable<bool?>();

            // Set the values for the graphs
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)).Cast<StrictSide>())
            {
                // A missing program on one side yields null data, which gives zero-valued bars for
                // that side.
                var soundEqualizerData = soundEqualizerProgramValue != null ? soundEqualizerProgramValue.Value(side) : null;
                bool hasData = soundEqualizerData != null;

                int GetMinimumBandValue(int[] bands)
                {
                    // The lowest value among the given band indexes is taken, for example bands 1,
                    // 2 and 3 holding 3, -2 and 5 give -2. Values must have at least eight entries
                    // or the index lookup throws. Without data the result is 0.
                    return hasData ? bands.Select(idx => soundEqualizerData?.Values[idx]).Min() ?? 0 : 0;
                }

                List<GraphPoint> topPoints = new List<GraphPoint>();
                List<GraphPoint> bottomPoints = new List<GraphPoint>();
                // The label lists are reused and cleared here, because SetGraphLabels reads them
                // lazily through the axis label source.
                TopGraphLabelValues.Value(side).Clear();
                BottomGraphLabelValues.Value(side).Clear();

                // The groups are always three bars in this order: band 0 alone, bands 1 to 3, and
                // bands 4 to 7.
                var bandAverage = GetMinimumBandValue(new[] { 0 });
                var bass = GetMinimumBandValue(new[] { 1, 2, 3 });
                var treble = GetMinimumBandValue(new[] { 4, 5, 6, 7 });
                var groups = new[]
                {
                                bandAverage,
                                bass,
                                treble
                };

                foreach (var group in groups)
                {
                    // The value is clamped into the range from BottomYAxis.Minimum to
                    // TopYAxis.Maximum. With limits of 12 and -12, a value of 15 becomes 12 and
                    // -20 becomes -12, and the label shows the clamped number.
                    var min = (int)Math.Min(group, TopYAxis.Maximum);

                    min = (int)Math.Max(min, BottomYAxis.Minimum);

                    // A positive value draws a bar on the top graph with its label on the bottom
                    // axis. A negative value draws a bar on the bottom graph with its label on the
                    // top axis. Each graph gets one point per group, so both stay aligned with
                    // three entries.
                    if (group > 0)
                    {
                        topPoints.Add(new GraphPoint(0, min));
                        bottomPoints.Add(new GraphPoint(0, 0));
                        TopGraphLabelValues.Value(side).Add(string.Empty);
                        BottomGraphLabelValues.Value(side).Add($"{min}");
                    }
                    else if (group < 0)
                    {
                        topPoints.Add(new GraphPoint(0, 0));
                        bottomPoints.Add(new GraphPoint(0, min));
                        TopGraphLabelValues.Value(side).Add($"{min}");
                        BottomGraphLabelValues.Value(side).Add(string.Empty);
                    }
                    else
                    {
                        // Zero puts a zero point on both graphs and labels it "0" under the bottom
                        // graph only.
                        topPoints.Add(new GraphPoint(0, min));
                        bottomPoints.Add(new GraphPoint(0, min));
                        TopGraphLabelValues.Value(side).Add(string.Empty);
                        BottomGraphLabelValues.Value(side).Add($"{min}");
                    }
                }

                // A null value here means no data for this side, as opposed to data reporting that
                // the equalizer is off.
                hasDataForSide.Assign(side, soundEqualizerData?.IsEqualizerAvailable);

                GetTopCurves(side).Reset(new List<Curve> { new Curve(topPoints) { CurveType = GetTopCurveType() } });
                GetBottomCurves(side).Reset(new List<Curve> { new Curve(bottomPoints) { CurveType = GetBottomCurveType() } });

                SetGraphLabels(side);
            }

            bool IsGraphAvailable(StrictSide side)
            {
                // With no data on either side both graphs count as available. When one side lacks
                // data, it takes the other side's availability, so true on the left with no right
                // data enables both.
                if (hasDataForSide.Value(side) != null || hasDataForSide.Value(side.Flip()) != null)
                {
                    // The equalizer is available on this side
                    if (hasDataForSide.Value(side) != null && hasDataForSide.Value(side) == true)
                    {
                        return true;
                    }
                    // Data not available for this side
                    if (hasDataForSide.Value(side) == null)
                    {
                        // Use the availability of the other side
                        if (hasDataForSide.Value(side.Flip()) != null)
                        {
                            // This branch runs only when the other side's value is non-null, so
                            // .Value cannot throw here.
                            return hasDataForSide.Value(side.Flip()).Value;
                        }
                    }

                    return false;
                }
                return true;
            }

            LeftGraphAvailable = IsGraphAvailable(StrictSide.Left);
            RightGraphAvailable = IsGraphAvailable(StrictSide.Right);
        }

        /// <summary>
        /// Get the sound equalizer data for a specific program for both sides
        /// </summary>
        /// <param name="programSlot">Program to filter on</param>
        /// <returns>The data associated with the program</returns>
        private Sideable<MemoryDataManager.SoundEqualizerData> GetDataForProgram(ProgramSlot programSlot)
        {
            return soundEqualizerValues?.Select(sideData =>
            {
                // SingleOrDefault throws if a side has two entries for the same program; a program
                // missing on a side gives null for that side only.
                return sideData.SingleOrDefault(d => d.Program == programSlot);
            });
        }

        /// <summary>
        /// Setup axis that are displayed below each individual graph 
        /// </summary>
        private void SetupAxis()
        {
            // The axes are created before the abstract SetupAxisConfiguration, so overrides can
            // configure them, and before curves are built, because InitializeCurves reads the
            // Y-axis limits.
            BottomLeftXAxis = new GraphAxisData();
            TopLeftXAxis = new GraphAxisData();
            BottomRightXAxis = new GraphAxisData();
            TopRightXAxis = new GraphAxisData();
            TopYAxis = new GraphAxisData();
            BottomYAxis = new GraphAxisData();

            SetupAxisConfiguration();
        }

        /// <summary>
        /// Initialize the program content
        /// </summary>
        private void InitializePrograms()
        {
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                var sideProgramSlot = soundEqualizerValues?.Value(side)?.Select(x => x.Program).ToArray();
                var programCmd = new List<UICommand>();
                foreach (ProgramSlot program in sideProgramSlot ?? Array.Empty<ProgramSlot>())
                {
                    // A copy is taken for the lambdas below so that each command selects its own
                    // program.
                    ProgramSlot snapshotForProgram = program;
                    var snapshotForProgramAndSide = GetDataForProgram(program).Value(side);
                    if (snapshotForProgramAndSide != null)
                    {
                        // The graphic uses the 1-based program number, so index 0 gives graphic
                        // number 1.
                        int programNumber = program.ToProgramIndex() + 1;
                        var cmd = new UICommand(() =>
                        {
                            SetActiveProgram(snapshotForProgram);
                        })
                        {
                            Id = GetProgramCmdId(snapshotForProgram),
                            GraphicKey = GetProgramGraphicId(programNumber),
                            IsChecked = snapshotForProgram == ActiveProgramIndex
                        };

                        cmd.SetResourceDelegates(() =>
                        {
                            // The label is resolved through a delegate, so it is built again on
                            // each language change, using the template and rationale of this
                            // side's snapshot.
                            return GetProgramSlotLabel(snapshotForProgram, snapshotForProgramAndSide.ProgramTemplate, snapshotForProgramAndSide.Rationale);
                        }, () =>
                        {
                            return GetProgramDescription(snapshotForProgram);
                        });

                        programCmd.Add(cmd);
                    }
                }
                // Commands are built only for programs that have data on this side, so the left
                // and right lists can differ in length.
                InitializeProgramsCommandCollection(side, programCmd);
            }
            UpdateCombinedPrograms();
            UpdateProgramName();
        }

        /// <summary>
        /// Set active program for UI
        /// </summary>
        /// <param name="programSlot">Program slot</param>
        private void SetActiveProgram(ProgramSlot programSlot)
        {
            // The new program is stored before names and curves are refreshed, since both read
            // ActiveProgramIndex.
            ActiveProgramIndex = programSlot;
            UpdateProgramName();
            InitializeCurves();
        }

        /// <summary>
        /// Gets top curves for a specific side
        /// </summary>
        /// <param name="side">Side</param>
        /// <returns>Curves for the side</returns>
        private UICollection<Curve> GetTopCurves(StrictSide side)
        {
            return side == StrictSide.Left ? TopLeftCurves : TopRightCurves;
        }

        /// <summary>
        /// Gets bottom curves
        /// </summary>
        /// <param name="side">Side</param>
        /// <returns>Bottom curves</returns>
        private UICollection<Curve> GetBottomCurves(StrictSide side)
        {
            return side == StrictSide.Left ? BottomLeftCurves : BottomRightCurves;
        }

        /// <summary>
        /// Gets top X axis
        /// </summary>
        /// <param name="side">Side</param>
        /// <returns>X axis</returns>
        private GraphAxisData GetTopXAxis(StrictSide side)
        {
            return side == StrictSide.Left ? TopLeftXAxis : TopRightXAxis;
        }

        /// <summary>
        /// Gets the bottom X axis
        /// </summary>
        /// <param name="side">Side</param>
        /// <returns>X axis</returns>
        private GraphAxisData GetBottomXAxis(StrictSide side)
        {
            return side == StrictSide.Left ? BottomLeftXAxis : BottomRightXAxis;
        }
    }
}
