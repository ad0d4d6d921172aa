using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
    using System.Windows.Input;

    /// <summary>
    /// Base in Situ Audiometry side data. Contains graph and meta data.
    /// </summary>
    public abstract class CommonIsaSideData : PhoenixLanguageAwareBase
    {
        /// <summary>
        /// The step in levels that stimulus level changes when using navigation.
        /// </summary>
        protected const int LevelStep = 5;
        /// <summary>
        /// Is the stimulus inversion turned on.
        /// </summary>
        private bool stimulusLevelNavigationInverted;
        /// <summary>
        /// The audiometry source to be used.
        /// </summary>
        protected readonly AudiometrySource AudiometrySource;
        /// <summary>
        /// Holds instance of <see cref="PreferenceManager"/> which stores information on user preferred settings.
        /// </summary>
        protected readonly Lazy<IPreferenceManager> PreferenceManager;
        /// <summary>
        /// Selection support to use for instrument selection queries.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// Get the inverted state for Stimulus level.
        /// Differs between Simulation and Real for Game Hearing so the easy way is to make it abstract here.
        /// </summary>
        protected abstract bool GetStimulusLevelInvertedConfiguration();

        /// <summary>
        /// Return the HTL value to start a new InSitu audiogram based on given measured normal audiogram HTL point.
        /// This is different for RER, HTL, and GH.
        /// </summary>
        /// <param name="point1K">The normal point at 1K.</param>
        /// <returns>The start value to use at 1K for a new InSitu audiogram.</returns>
        protected abstract double GetHtlStartLevelValue(AudiogramPoint point1K);

        /// <summary>
        /// The audiogram type used as the normal audiogram when determining the start level.
        /// </summary>
        protected virtual AudiogramType NormalAudiogramType => AudiogramType.Ac;

        /// <summary>
        /// Initialised with an empty delegate so the event can be raised without a null check, even
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler<EventArgs<Galmeria.Phoenix.StrictSide>> ChangeSideRequested = delegate { };

        /// <summary>
        /// Instantiates a new common isa side data object.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="audiometrySource">The audiometry source.</param>
        /// <param name="graphData">The graph data.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="preferenceManager">The preference manager.</param>
        /// <param name="selectionSupport">The selection support, used for instrument selection queries.</param>
        protected CommonIsaSideData(StrictSide side, AudiometrySource audiometrySource, InSituAudiogramGraphSideBase graphData, Lazy<IEventAggregator> eventAggregator, Lazy<IPreferenceManager> preferenceManager, Lazy<ISelectionSupport> selectionSupport)
            : base(eventAggregator)
        {
            Side = side;
            AudiometrySource = audiometrySource;
            Graph = graphData;
            PreferenceManager = preferenceManager;
            this.selectionSupport = selectionSupport;

            // Requests from the graph are re-raised with this object as sender, so listeners see
            // the side data rather than the graph.
            Graph.ChangeSideRequested += (sender, args) => ChangeSideRequested(this, args);
        }

        /// <summary>
        /// The active commands for this side data. LEFT/RIGHT.
        /// </summary>
        public UICommand ChangeSideCommand { get; protected set; }
        /// <summary>
        /// The Graph for this side data.
        /// </summary>
        public InSituAudiogramGraphSideBase Graph { get; }
        /// <summary>
        /// The strict side for this instance.
        /// </summary>
        public Galmeria.Phoenix.StrictSide Side { get; }
        /// <summary>
        /// Backing key for <see cref="IsCurrent"/>.
        /// </summary>
        private const string IsCurrentKey = "IsCurrent";
        /// <summary>
        /// Wether or not this side is the current side for the InSitu Audiometry.
        /// </summary>
        public bool IsCurrent
        {
            get { return GetBackingValue<bool>(IsCurrentKey); }
            set { SetBackingValue(value, IsCurrentKey); }
        }
        /// <summary>
        /// Backing key for <see cref="IsInstrumentSelected"/>.
        /// </summary>
        private const string IsInstrumentSelectedKey = "IsInstrumentSelected";
        /// <summary>
        /// Wether or not an instrument is selected for this side. Affects enabled state.
        /// </summary>
        public bool IsInstrumentSelected
        {
            get { return GetBackingValue<bool>(IsInstrumentSelectedKey); }
            set
            {
                SetBackingValue(value, IsInstrumentSelectedKey);
                // The graph is enabled only when an instrument is selected and commands are not
                // disabled. The CommandsDisabled setter applies the same rule.
                Graph.IsEnabled = value && !CommandsDisabled;
            }
        }
        /// <summary>
        /// Backing key for <see cref="IsInSimulationMode"/>.
        /// </summary>
        private const string IsInSimulationModeKey = "IsInSimulationMode";
        /// <summary>
        /// Is the controller in simulation mode.
        /// Special handling in GH.
        /// </summary>
        public bool IsInSimulationMode
        {
            get { return GetBackingValue<bool>(IsInSimulationModeKey); }
            set
            {
                // An unchanged value returns early, so the graph is notified only on a real
                // change. OnActivate calls OnIsInSimulationModeChanged itself to force a push.
                if (value == GetBackingValue<bool>(IsInSimulationModeKey))
                {
                    return;
                }
                SetBackingValue(value, IsInSimulationModeKey);
                OnIsInSimulationModeChanged();
            }
        }
        /// <summary>
        /// Backing key for <see cref="IsInTalkOverMode"/>.
        /// </summary>
        private const string IsInTalkOverModeKey = "IsInTalkOverMode";
        /// <summary>
        /// Wether or not the controller is in talk over mode. Special handling in GH.
        /// </summary>
        public bool IsInTalkOverMode
        {
            get { return GetBackingValue<bool>(IsInTalkOverModeKey); }
            set
            {
                // Unlike simulation mode, this setter always notifies the graph, even when the
                // value is unchanged.
                SetBackingValue(value, IsInTalkOverModeKey);
                OnIsInTalkOverModeChanged();
            }
        }
        /// <summary>
        /// Backing key for <see cref="CommandsDisabled"/>.
        /// </summary>
        private const string CommandsDisabledKey = "CommandsDisabled";
        /// <summary>
        /// Wether or not commands are disabled.
        /// </summary>
        public bool CommandsDisabled
        {
            get
            {
                return GetBackingValue<bool>(CommandsDisabledKey);
            }

            set
            {
                // The new value is used directly rather than the stored one, so the graph can be
                // updated before the backing value is written.
                Graph.IsEnabled = !value && IsInstrumentSelected;
                SetBackingValue(value, CommandsDisabledKey);
            }
        }
        /// <summary>
        /// Backing key for <see cref="HasAirBoneGap"/>.
        /// </summary>
        private const string HasAirBoneGapKey = "HasAirBoneGap";
        /// <summary>
        /// Will provider air bone gap after this session.
        /// </summary>
        public bool HasAirBoneGap
        {
            get { return GetBackingValue<bool>(HasAirBoneGapKey); }
            set { SetBackingValue(value, HasAirBoneGapKey); }
        }
        /// <summary>
        /// The command to increase stimulus frequency using navigation.
        /// </summary>
        public UICommand NavigationUpStimulusFrequencyCommand { get; private set; }
        /// <summary>
        /// The command to decrease stimulus frequency using navigation.
        /// </summary>
        public UICommand NavigationDownStimulusFrequencyCommand { get; private set; }
        /// <summary>
        /// The command to change (increase or decrease, defined in IMP) stimulus level using navigation.
        /// </summary>
        public UICommand NavigationUpStimulusLevelCommand { get; private set; }
        /// <summary>
        /// The command to change (decrease or increase, defined in IMP) stimulus level using navigation.
        /// </summary>
        public UICommand NavigationDownStimulusLevelCommand { get; private set; }
        /// <summary>
        /// All the stimulus navigation commands. (Frequency, +Level, -Level)
        /// </summary>
        public UICommand[] StimulusNavigationCommands => new[] { NavigationUpStimulusFrequencyCommand, NavigationDownStimulusFrequencyCommand, NavigationUpStimulusLevelCommand, NavigationDownStimulusLevelCommand };
        /// <summary>
        /// Increses the stimulus frequency to the next value based on the available measurment points.
        /// </summary>
        private void ExecuteNavigationUpStimulusFrequency()
        {
            ChangeStimulusFrequencyValue(1);
        }

        /// <summary>
        /// Decrease the stimulus frequency to the previous value based on the available measurment points.
        /// </summary>
        private void ExecuteNavigationDownStimulusFrequency()
        {
            ChangeStimulusFrequencyValue(-1);
        }

        /// <summary>
        /// Change the stimulus level based on preference.
        /// </summary>
        private void ExecuteNavigationDownStimulusLevel()
        {
            // The direction is flipped by the preference. When not inverted, the Down command adds
            // +LevelStep. CanExecuteNavigationDownStimulusLevel uses the same mapping and must
            // stay in step with this.
            if (stimulusLevelNavigationInverted)
            { ChangeStimulusLevelValue(-LevelStep); }
            else
            { ChangeStimulusLevelValue(LevelStep); }
        }

        /// <summary>
        /// Change the stimulus level based on preference.
        /// </summary>
        private void ExecuteNavigationUpStimulusLevel()
        {
            // When not inverted, the Up command adds -LevelStep, the opposite sign of its name.
            // CanExecuteNavigationUpStimulusLevel checks the same sign, so change both together.
            if (stimulusLevelNavigationInverted)
            { ChangeStimulusLevelValue(LevelStep); }
            else
            { ChangeStimulusLevelValue(-LevelStep); }
        }

        /// <summary>
        /// Define and enable commands
        /// </summary>
        public virtual void AddCommands()
        {
            // The commands are null until this method runs. StimulusNavigationCommands and
            // ExecuteIfAllowed would see null entries before it.
            NavigationUpStimulusFrequencyCommand = new UICommand(ExecuteNavigationUpStimulusFrequency, CanExecuteNavigationUpStimulusFrequency)
                { GraphicKey = @"InSituAudiometry.Stimulus.Right", DescriptionKey = "String.InSituAudiometry.NavigationUpStimulusFrequencyCommand.Description" };
            NavigationDownStimulusFrequencyCommand = new UICommand(ExecuteNavigationDownStimulusFrequency, CanExecuteNavigationDownStimulusFrequency)
                { GraphicKey = @"InSituAudiometry.Stimulus.Left", DescriptionKey = "String.InSituAudiometry.NavigationDownStimulusFrequencyCommand.Description" };
            NavigationUpStimulusLevelCommand = new UICommand(ExecuteNavigationUpStimulusLevel, CanExecuteNavigationUpStimulusLevel)
                { GraphicKey = @"InSituAudiometry.Stimulus.Up", DescriptionKey = "String.InSituAudiometry.ChangeStimulusLevelCommand.Description" };
            NavigationDownStimulusLevelCommand = new UICommand(ExecuteNavigationDownStimulusLevel, CanExecuteNavigationDownStimulusLevel)
                { GraphicKey = @"InSituAudiometry.Stimulus.Down", DescriptionKey = "String.InSituAudiometry.ChangeStimulusLevelCommand.Description" };
        }

        /// <summary>
        /// Raise the request to change the side for the user.
        /// </summary>
        protected void RaiseChangeSideRequested()
        {
            // The event argument carries this instance's own side.
            this.ChangeSideRequested(this, new EventArgs<Galmeria.Phoenix.StrictSide>(Side));
        }

        /// <summary>
        /// Update if the data is for the current active side.
        /// </summary>
        /// <param name="isCurrent">True if the data is for the current active side, otherwise false.</param>
        public void UpdateIsCurrent(bool isCurrent)
        {
            IsCurrent = isCurrent;
            // Both this object and the graph must agree on the current side. The frequency and
            // level CanExecute checks depend on IsCurrent.
            Graph.IsCurrent = isCurrent;
        }

        /// <summary>
        /// Initialize the graph for in situ audiometry use
        /// </summary>
        public virtual void Initialize()
        {
            Graph.Initialize();
            // Selection is read here and again in OnActivate, because an instrument may be
            // selected or removed while the view is inactive.
            IsInstrumentSelected = selectionSupport.Value.HasInstrument(Side);
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            // The inversion setting is read once here. After that it is only refreshed through
            // OnPreferenceChanged, which is subscribed on the line above.
            stimulusLevelNavigationInverted = GetStimulusLevelInvertedConfiguration();
        }

        /// <summary>
        /// Uninitalize the graph used for in situ audiometry
        /// </summary>
        public virtual void Uninitialize()
        {
            Graph.Uninitialize();
            // This must mirror the subscription in Initialize, or preference changes keep reaching
            // this object after uninitialise.
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
        }

        /// <summary>
        /// Reinitialize some values when activated.
        /// </summary>
        public virtual void OnActivate()
        {
            IsInstrumentSelected = selectionSupport.Value.HasInstrument(Side);
            // This pushes the current simulation state to the graph even if unchanged, because the
            // setter skips equal values.
            OnIsInSimulationModeChanged();
        }

        /// <summary>
        /// Notify the graph there has been a change to simulation mode
        /// </summary>
        protected virtual void OnIsInSimulationModeChanged()
        {
            Graph.IsInSimulationMode = IsInSimulationMode;
        }

        /// <summary>
        /// Clear the collected InSitu audiogram points.
        /// </summary>
        public void ClearAudiogram()
        {
            AudiometrySource.ClearAudiogram(Side, AudiogramType.InSitu);
            // After the InSitu points are cleared, the stimulus is restarted from the normal
            // audiogram or the default 40.
            InitializeStimulus();
        }

        /// <summary>
        /// Update the Audiogram Graph data.
        /// </summary>
        public void UpdateAudiogramData()
        {
            Graph.UpdateAll();
            // The stimulus is re-derived after the graph refresh, so a newly loaded InSitu point
            // at 1 kHz is picked up.
            InitializeStimulus();
        }

        /// <summary>
        /// Inits the stimulus
        /// </summary>
        public void InitializeStimulus()
        {
            // A new or reset stimulus always starts at 1000 Hz.
            double frequency = 1000;
            double stimulusValue;
            Audiogram audiogramInSitu = AudiometrySource.Audiogram[Side][AudiogramType.InSitu];
            AudiogramPoint inSituPoint1K = null;

            // The start level is chosen in priority order. First comes an existing InSitu point at
            // 1 kHz. Next comes a value derived by the subclass from the normal audiogram's 1 kHz
            // point. If neither exists, 40 is used.
            if (audiogramInSitu.ContainsPoint(frequency))
            {
                inSituPoint1K = audiogramInSitu.GetPoint(frequency);
            }

            if (inSituPoint1K != null)
            {
                stimulusValue = inSituPoint1K.Value;
            }
            else
            {
                // NormalAudiogramType defaults to Ac, and subclasses may override it.
                Audiogram audiogramNormal = AudiometrySource.Audiogram[Side][NormalAudiogramType];
                if (audiogramNormal.ContainsPoint(frequency))
                {
                    inSituPoint1K = audiogramNormal.GetPoint(frequency);
                }

                if (inSituPoint1K != null)
                {
                    // The derivation differs per subclass, so the normal threshold is not used
                    // directly.
                    stimulusValue = GetHtlStartLevelValue(inSituPoint1K);
                }
                else
                {
                    stimulusValue = 40;
                }
            }

            Graph.UpdateStimulusPoint(frequency, stimulusValue);
        }

        /// <summary>
        /// Check if navigation to next stimulus frequency is possible
        /// </summary>
        /// <returns>True if next audiogram point is found</returns>
        protected bool CanExecuteNavigationUpStimulusFrequency()
        {
            // A missing stimulus or frequency list disables the command before IndexOf is called.
            if (AudiometrySource.Stimulus[Side] == null || Graph.AvailableFrequencies == null)
            {
                return false;
            }

            // If the frequency is not in the list, IndexOf gives -1. The stimulusIndex >= 0 test
            // then disables the command.
            int stimulusIndex = Array.IndexOf(Graph.AvailableFrequencies, AudiometrySource.Stimulus[Side].Frequency);

            return CanExecuteStimulusCommand()
                    && IsCurrent
                    && stimulusIndex >= 0
                    && stimulusIndex < Graph.AvailableFrequencies.Length - 1;
        }

        /// <summary>
        /// Check if navigation to previous stimulus frequency is possible
        /// </summary>
        /// <returns>True if previous audiogram point is found</returns>
        protected bool CanExecuteNavigationDownStimulusFrequency()
        {
            if (AudiometrySource.Stimulus[Side] == null || Graph.AvailableFrequencies == null)
            {
                return false;
            }

            int stimulusIndex = Array.IndexOf(Graph.AvailableFrequencies, AudiometrySource.Stimulus[Side].Frequency);
            // Index -1 (frequency not found) and index 0 both fail stimulusIndex > 0, so the
            // command is disabled.
            return CanExecuteStimulusCommand() && IsCurrent && stimulusIndex > 0;
        }

        /// <summary>
        /// Check if navigation to a higher stimulus level value is possible
        /// </summary>
        /// <returns>True if stimulus level can be increased.</returns>
        protected bool CanExecuteNavigationUpStimulusLevel()
        {
            AudiogramPoint stimulusPoint = AudiometrySource.Stimulus[Side];
            if (stimulusPoint == null)
            {
                return false;
            }

            if (CanExecuteStimulusCommand() && IsCurrent)
            {
                // The step sign must match ExecuteNavigationUpStimulusLevel. Otherwise the enabled
                // state checks the wrong bound.
                return CanChangeStimulusLevelValue(stimulusPoint, stimulusLevelNavigationInverted ? LevelStep : -LevelStep);
            }

            return false;
        }

        /// <summary>
        /// Check if navigation to a lower stimulus level value is possible
        /// </summary>
        /// <returns>True if stimulus level can be decreased.</returns>
        protected bool CanExecuteNavigationDownStimulusLevel()
        {
            AudiogramPoint stimulusPoint = AudiometrySource.Stimulus[Side];
            if (stimulusPoint == null)
            {
                return false;
            }

            if (CanExecuteStimulusCommand() && IsCurrent)
            {
                // The step sign must match ExecuteNavigationDownStimulusLevel.
                return CanChangeStimulusLevelValue(stimulusPoint, stimulusLevelNavigationInverted ? -LevelStep : LevelStep);
            }

            return false;
        }

        /// <summary>
        /// Check if the stimulus level can be changed in the given direction within the graph bounds
        /// </summary>
        /// <param name="stimulusPoint">The stimulus point to use as base for determining wether or not the level value can be changed.</param>
        /// <param name="levelStep">The change of level to check for if it is possible.</param>
        /// <returns>True if the stimulus value is within the lower or upper bound for the direction of the change</returns>
        private bool CanChangeStimulusLevelValue(AudiogramPoint stimulusPoint, int levelStep)
        {
            // Only the sign of levelStep matters here. A negative step checks the lower bound and
            // any other value checks the upper bound, both at the stimulus frequency. The
            // comparisons are strict, so a value sitting exactly on a bound disables that
            // direction.
            if (levelStep < 0)
            {
                var lowerValueBound = Graph.GetLowerBound(stimulusPoint.Frequency);
                return stimulusPoint.Value > lowerValueBound;
            }

            var upperValueBound = Graph.GetUpperBound(stimulusPoint.Frequency);
            return stimulusPoint.Value < upperValueBound;
        }

        /// <summary>
        /// Check if graph is in a suitable state for navigating stimulus value
        /// </summary>
        /// <returns>True if graph is not in TalkOver, Simulation or CommandsDisabled state</returns>
        protected bool CanExecuteStimulusCommand()
        {
            // Any one of talk-over, simulation or disabled commands blocks all stimulus
            // navigation.
            return !IsInTalkOverMode && !IsInSimulationMode && !CommandsDisabled;
        }

        /// <summary>
        /// Change the level for the stimulus using the navigation
        /// </summary>
        /// <param name="levelOffsetValue">Value to change level with (in dB)</param>
        protected void ChangeStimulusLevelValue(int levelOffsetValue)
        {
            // Without a stimulus point there is nothing to step from, so the call does nothing.
            if (AudiometrySource.Stimulus[Side] == null)
            {
                return;
            }

            // Copy stimulus point for value change check
            AudiogramPoint stimulusCopy = new AudiogramPoint
            {
                Frequency = AudiometrySource.Stimulus[Side].Frequency,
                Value = AudiometrySource.Stimulus[Side].Value,
                MeasurementPointTag = AudiometrySource.Stimulus[Side].MeasurementPointTag
            };

            // If value is between two valid values, move it away from them, else just change it by the offset
            if ((stimulusCopy.Value % LevelStep) > 0)
            {
                // An off-grid level is first snapped to the nearest multiple of LevelStep in the
                // direction of travel instead of being stepped. For example, 37 dB going down
                // gives Floor(7.4)*5 = 35, and going up gives Ceiling(7.4)*5 = 40. The next press
                // then moves by a full step.
                stimulusCopy.Value = levelOffsetValue < 0 ? (Math.Floor(stimulusCopy.Value / LevelStep) * LevelStep) :
                    (Math.Ceiling(stimulusCopy.Value / LevelStep) * LevelStep);
            }
            else
            {
                // The value is already on the LevelStep grid, so the full offset is applied. For
                // example, 35 with -5 gives 30.
                stimulusCopy.Value += levelOffsetValue;
            }

            Graph.UpdateStimulusPoint(stimulusCopy.Frequency, stimulusCopy.Value);
        }

        /// <summary>
        /// Change the stimulus frequency by action from the user.
        /// Current value for the InSitu audiogram is retained if set.
        /// </summary>
        /// <param name="frequencyOffsetIndex">The index change in the available frequency array.</param>
        protected void ChangeStimulusFrequencyValue(int frequencyOffsetIndex)
        {
            AudiogramPoint stimulusPoint = AudiometrySource.Stimulus[Side];

            if (stimulusPoint == null)
            {
                return;
            }

            double[] availableFrequencies = Graph.AvailableFrequencies;

            // IndexOf needs an exact double match. If the stimulus frequency is not in the list,
            // it returns -1. An offset of +1 then lands on index 0, the first frequency, and an
            // offset of -1 gives -2, which the range check below rejects.
            int newStimulusIndex = Array.IndexOf(availableFrequencies, stimulusPoint.Frequency) + frequencyOffsetIndex;

            // Moves past either end of the frequency list are ignored rather than clamped.
            if (newStimulusIndex >= 0 && newStimulusIndex < availableFrequencies.Length)
            {
                double newFrequency = availableFrequencies[newStimulusIndex];
                double newValue = stimulusPoint.Value;
                Audiogram audiogramInSitu = AudiometrySource.Audiogram[Side][AudiogramType.InSitu];

                // Moving to a frequency keeps the current level unless an InSitu point already
                // exists there. In that case the measured value is restored.
                if (audiogramInSitu.ContainsPoint(newFrequency))
                {
                    newValue = audiogramInSitu.GetPoint(newFrequency).Value;
                }

                Graph.UpdateStimulusPoint(newFrequency, newValue);
            }
        }

        /// <summary>
        /// Notify the graph there has been a change to talkover mode
        /// </summary>
        private void OnIsInTalkOverModeChanged()
        {
            Graph.IsInTalkOverMode = IsInTalkOverMode;
        }

        /// <summary>
        /// Refresh the stimulus level inversion setting when preferences change.
        /// </summary>
        /// <param name="obj">Preference changed event arguments.</param>
        private void OnPreferenceChanged(PreferenceChangedEvent obj)
        {
            // Any preference change re-reads the inversion setting, not only the one it depends
            // on.
            stimulusLevelNavigationInverted = GetStimulusLevelInvertedConfiguration();
        }

        /// <summary>
        /// Execute the command, if allowed to do so.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="arg">The command argument, if any.</param>
        protected static void ExecuteIfAllowed(ICommand command, object arg = null)
        {
            // A null command or a false CanExecute is silently ignored, so callers need no guards.
            if (command != null && command.CanExecute(arg))
            {
                command.Execute(arg);
            }
        }

        /// <summary>
        /// Toggle the visibility of the Stimulus curves.
        /// </summary>
        /// <param name="show">True to show the curves, false to hide the curves.</param>
        public virtual void ToggleVisibilityStimulusCurves(bool show)
        {
        }
    }
}
