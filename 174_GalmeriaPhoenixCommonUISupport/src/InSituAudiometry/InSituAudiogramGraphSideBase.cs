using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
    /// <summary>
    /// Base class for side-specific ISA audiogram.
    /// </summary>
    public abstract class InSituAudiogramGraphSideBase : NotifyPropertyChanged
    {
        #region Fields and Constants
        /// <summary>
        /// Stored and stimulus levels snap to multiples of this step, in dB, when they lie strictly
        /// inside the allowed range.
        /// </summary>
        private const int LevelStep = 5;
        private readonly StrictSide side;
        private AudiogramPoint lastClickedPoint;
        /// <summary>
        /// Every bounds curve from the last UpdateLevelBounds call, kept so the display curves can
        /// be added again on each UpdateAll.
        /// </summary>
        private Curve[] uiCurvesBounds;
        private double[] availableFrequencies;
        /// <summary>
        /// Holds one value per entry of availableFrequencies, so the same index applies to both
        /// arrays. It stays null until UpdateLevelBounds runs, and until then no point can be
        /// normalized.
        /// </summary>
        private Spectrum lowerLevelBounds;
        /// <summary>
        /// Same layout as lowerLevelBounds, built from the second point list of the safe bounds
        /// curve. soundLevelSafetyLimit further caps this value wherever it is read.
        /// </summary>
        private Spectrum upperLevelBounds;
        private readonly AudiogramSupport.AudiogramSet audiogramSet;
        private readonly AudiometrySource audiometrySource;
        private readonly double soundLevelSafetyLimit;
        private readonly IAspectRatioProvider aspectRatioProvider;
        private readonly IConfigurationManagerSupport configurationManagerSupport;
        #endregion

        #region Methods
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="strictSide">Ear side.</param>
        /// <param name="audiometrySource">Audiometry source.</param>
        /// <param name="soundLevelSafetyLimit">Maximal safe sound level.</param>
        /// <param name="aspectRatioProvider">The aspect ratio provider.</param>
        /// <param name="configurationManagerSupport">Application configuration manager support.</param>
        protected InSituAudiogramGraphSideBase(
            StrictSide strictSide,
            AudiometrySource audiometrySource,
            double soundLevelSafetyLimit,
            IAspectRatioProvider aspectRatioProvider,
            IConfigurationManagerSupport configurationManagerSupport)
        {
            side = strictSide;
            this.aspectRatioProvider = aspectRatioProvider;
            this.configurationManagerSupport = configurationManagerSupport;

            this.audiometrySource = audiometrySource;
            this.soundLevelSafetyLimit = soundLevelSafetyLimit;
            // The audiogram set for this side is fetched once here. Changes made inside it are
            // seen, but a set later replaced on the source is not.
            audiogramSet = audiometrySource.Audiogram[strictSide];
            XAxis = new GraphAxisData();
            YAxis = new GraphAxisData();
            Curves = new UICollection<Curve>();
        }

        /// <summary>
        /// X Axis.
        /// </summary>
        public GraphAxisData XAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }

            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Y Axis.
        /// </summary>
        public GraphAxisData YAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }

            private set { SetBackingValue(value); }
        }

        public string AspectRatio
        {
            get { return GetBackingValue<string>(); }

            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// The collections of curves that contain a ISA curve and other curves for markers, annotations, etc.
        /// </summary>
        public UICollection<Curve> Curves
        {
            get { return GetBackingValue<UICollection<Curve>>(); }

            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets the available frequencies.
        /// </summary>
        public double[] AvailableFrequencies
        {
            get
            {
                return availableFrequencies;
            }
        }

        /// <summary>
        /// Set no response measurement point command.
        /// </summary>
        public ICommand SetNoResponseMeasurementPointTagCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Set unmeasurable measurement point command.
        /// </summary>
        public ICommand SetUnmeasurableMeasurementPointTagCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Remove measurement point tag command.
        /// </summary>
        public ICommand RemoveMeasurementPointTagCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Clear value for a frequency using Mouse.
        /// </summary>
        public ICommand ClearValueByMouseCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Clear value for a frequency using Keyboard.
        /// </summary>
        public ICommand ClearValueByKeyCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Graph events for ISA graph Mouse Click.
        /// </summary>
        public ICommand GraphClickCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Store Value by Mouse.
        /// </summary>
        public ICommand StoreValueByMouseCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets or sets the frequency and level.
        /// </summary>
        public AudiogramPoint PreviousStimulus
        {
            get { return GetBackingValue<AudiogramPoint>(); }

            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets if is current.
        /// </summary>
        public bool IsCurrent
        {
            get { return GetBackingValue<bool>(); }

            set
            {
                SetBackingValue(value);
                OnIsCurrentChanged();
            }
        }

        /// <summary>
        /// Gets or sets if is in talk-over mode.
        /// </summary>
        public bool IsInTalkOverMode
        {
            get { return GetBackingValue<bool>(); }

            set
            {
                SetBackingValue(value);
                OnIsInTalkOverChanged();
            }
        }

        /// <summary>
        /// Gets or sets if is in simulation mode.
        /// </summary>
        public bool IsInSimulationMode
        {
            get { return GetBackingValue<bool>(); }

            set
            {
                SetBackingValue(value);
                OnIsInSimulationChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is the pane enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return GetBackingValue<bool>(); }

            set
            {
                SetBackingValue(value);
                OnIsEnabledChanged();
            }
        }

        /// <summary>
        /// Proper Initializer.
        /// </summary>
        public void Initialize()
        {
            // The source events are attached before the commands exist. A handler that fires here
            // only redraws curves and does not touch the commands.
            audiometrySource.StimulusChanged += OnStimulusPointChanged;
            audiometrySource.AudiogramChanged += OnInSituPointsCollectionChanged;

            AddCommands();

            UpdateAxesData();

            aspectRatioProvider.Initialize();
            aspectRatioProvider.AspectRatioChanged += OnAspectRatioChanged;
            // Applied once at once, because AspectRatioChanged only reports later changes.
            UpdateAspectRatio();
        }

        /// <summary>
        /// Proper uninitializer.
        /// </summary>
        public void Uninitialize()
        {
            // Must mirror Initialize. The source outlives this view model, and handlers left
            // attached would keep it alive and drawing.
            audiometrySource.StimulusChanged -= OnStimulusPointChanged;
            audiometrySource.AudiogramChanged -= OnInSituPointsCollectionChanged;

            aspectRatioProvider.Uninitialize();
            aspectRatioProvider.AspectRatioChanged -= OnAspectRatioChanged;
        }

        /// <summary>
        /// Updates in situ point.
        /// </summary>
        /// <param name="frequency">The point frequency.</param>
        /// <param name="level">The point level.</param>
        /// <returns>Returns true if the update was done, false if the operation was not possible.</returns>
        public bool UpdateInSituPoint(double frequency, double level)
        {
            // Frequency and level are snapped and clamped in place, so the checks below compare
            // against the stored grid values.
            if (!TryNormalizeAudiogramPoint(ref frequency, ref level))
            {
                return false;
            }

            var inSituAudiogram = audiogramSet[AudiogramType.InSitu];

            // Storing the level already stored at this frequency is reported as no change, so no
            // side change is requested.
            if (inSituAudiogram.ContainsPointLevel(frequency, level))
            {
                return false;
            }

            if (inSituAudiogram.ContainsPoint(frequency))
            {
                inSituAudiogram.UpdatePoint(frequency, level);
            }
            else
            {
                inSituAudiogram.AddPoint(frequency, level);
            }

            // We don't have access to the core's Sessions representation, hence the bubbling pattern to
            // request making the side the current and ready to save.
            RequestSideChange();

            // not saving the audiogram: Phoenix sends an HT_IA and the DB then sends this audiogram back
            return true;
        }

        /// <summary>
        /// Clears in situ point.
        /// </summary>
        /// <param name="frequency">The point frequency.</param>
        public void ClearInSituPoint(double frequency)
        {
            var inSituAudiogram = audiogramSet[AudiogramType.InSitu];

            // A frequency with no stored point is ignored, so clearing twice is harmless.
            if (inSituAudiogram.ContainsPoint(frequency))
            {
                inSituAudiogram.RemovePoint(frequency);
            }

            // not saving the audiogram: Phoenix sends an HT_IA and the DB then sends this audiogram back
        }

        /// <summary>
        /// Removes stimulus point.
        /// </summary>
        public void RemoveStimulusPoint()
        {
            // Setting the stimulus to null hides the guides and marker the next time the
            // stimulus-changed event redraws them.
            audiometrySource.Stimulus[side] = null;
        }

        /// <summary>
        /// Updates stimulus point.
        /// </summary>
        /// <param name="frequency">The point frequency.</param>
        /// <param name="level">The point level.</param>
        public void UpdateStimulusPoint(double frequency, double level)
        {
            // In simulation, the gesture of the user only moves the audiogram level for purely graphical reasons.
            // The audiometry source does not need to be updated in that case.
            if (IsInSimulationMode)
            {
                return;
            }

            if (!TryNormalizeAudiogramPoint(ref frequency, ref level))
            {
                return;
            }

            // The marker tag records whether the tone already equals a stored threshold.
            // AddStimulusCurves uses it to choose the stored or unstored style.
            var markerName =
                audiogramSet[AudiogramType.InSitu].ContainsPointLevel(frequency, level)
                ? IsaMarkerType.StimulusFrequencyStoredMarker.ToString()
                : IsaMarkerType.StimulusFrequencyMarker.ToString();

            audiometrySource.Stimulus[side] = new AudiogramPoint()
                                                {
                                                    Frequency = frequency,
                                                    Value = level,
                                                    MeasurementPointTag = markerName
                                                };
        }

        /// <summary>
        /// Updates level bounds for sides.
        /// </summary>
        /// <param name="bounds">The bounds curves.</param>
        /// <param name="frequencies">The available frequencies.</param>
        public virtual void UpdateLevelBounds(IEnumerable<Curve> bounds, double[] frequencies)
        {
            // Materialized once, so that First below and the later lookups in AddLevelBoundsCurves
            // all use the same snapshot.
            var collection = bounds.ToArray();

            uiCurvesBounds = collection;
            availableFrequencies = frequencies;

            // there will only ever be one of those curves
            var curve = (AreaCurve)collection.First(lb => lb.CurveType == UiCurveType.InSituAudiometryBoundsSafe.ToString());

            var curvePoints = new Spectrum
            {
                Frequencies = curve.Points.Select(point => point.X).ToArray(),
                Values = curve.Points.Select(point => point.Y).ToArray()
            };

            // The safe area's first edge is resampled at the available frequencies, so one index
            // lines up with availableFrequencies. GetLowerBound and TryNormalizeAudiogramPoint
            // rely on that.
            lowerLevelBounds = new Spectrum
            {
                Frequencies = frequencies,
                Values = curvePoints.GetValues(frequencies).ToArray()
            };

            var curvePoints2 = new Spectrum
            {
                Frequencies = curve.Points2.Select(point => point.X).ToArray(),
                Values = curve.Points2.Select(point => point.Y).ToArray()
            };

            // The second edge is resampled the same way. Its values are capped by
            // soundLevelSafetyLimit wherever they are used.
            upperLevelBounds = new Spectrum
            {
                Frequencies = frequencies,
                Values = curvePoints2.GetValues(frequencies).ToArray()
            };
        }

        /// <summary>
        /// Updates the axes to draw the curve on.
        /// </summary>
        public virtual void UpdateAxesData()
        {
            // The axis ranges come from configuration. Clicks are clamped to YAxis.Minimum and
            // YAxis.Maximum, so changing them also changes the reachable levels.
            var axisConfiguration = configurationManagerSupport.LoadConfigurationDocument<GraphAxisConfiguration>("InSituGraphAxisConfiguration", nameof(CommonUI));

            // X
            XAxis.Maximum = axisConfiguration.XAxis.Maximum;
            XAxis.Minimum = axisConfiguration.XAxis.Minimum;
            XAxis.LabelKey = "String.Common.Graph.Axis.Hz";
            XAxis.AxisType = axisConfiguration.XAxis.AxisType;
            XAxis.LabelKeyFormatString = "String.Common.Frequency.{0}";

            // Y
            YAxis.MajorStep = AudiogramScaleLineStep;
            YAxis.Maximum = axisConfiguration.YAxis.Maximum;
            YAxis.Minimum = axisConfiguration.YAxis.Minimum;
            YAxis.LabelStep = axisConfiguration.YAxis.LabelStep;
            YAxis.LabelMinimum = axisConfiguration.YAxis.LabelMinimum;
            YAxis.LabelKey = "String.Common.Decibel.Hl";
            YAxis.AxisType = axisConfiguration.YAxis.AxisType;
        }

        /// <summary>
        /// Update visibility flag of stimulus curves
        /// </summary>
        /// <param name="isVisible">True if the curve is visible, false if not</param>
        public void UpdateVisibilityStimulusCurves(bool isVisible)
        {
            // Old stimulus curves are always removed first. A second call with true therefore
            // draws no duplicate guides.
            RemoveOldStimulusMarkersIfAny();

            if (isVisible)
            {
                AddStimulusCurves();
            }
        }

        /// <summary>
        /// Adds all the curves from _audiogram to _curves, also creating.
        /// </summary>
        public void UpdateAll()
        {
            // A full rebuild. The Ac, Bc and InSitu curves are added back first, so they always
            // sit below the bounds and stimulus overlays.
            Curves.Clear();

            foreach (var type in DisplayedAudiogramTypes)
            {
                var displayMarker = IsMarkerDisplayed(type);
                // Empty audiograms get no curve at all, so no empty legend entry appears.
                var curveIsNonEmpty = audiogramSet[type].Any();

                if (curveIsNonEmpty)
                {
                    AddCurve(type.ToString(), audiogramSet[type], displayMarker);
                }
            }

            // When the side is disabled, only the audiogram curves are shown. The bounds and
            // stimulus data stay stored so they reappear when the side is enabled again.
            if (!IsEnabled)
            {
                // do not display the bounds/stimuli/legend when the side is no longer measured
                // HOWEVER, the data still has to be kept in sync for these widgets when the side is re-enabled.
                return;
            }

            AddAnnotationCurves();
            AddStimulusCurves();

            LogCurves();
        }

        /// <summary>
        /// Gets the maximal allowed level for a frequency.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <returns>The bound value.</returns>
        public double GetLowerBound(double frequency)
        {
            // With no bounds loaded this returns double.MaxValue, and GetUpperBound returns
            // double.MinValue. Together they make an empty range, so every level counts as out of
            // bounds.
            if (lowerLevelBounds == null)
            {
                return double.MaxValue;
            }

            // The frequency is matched exactly, so callers must pass a value that is already
            // snapped to an available frequency.
            var frequencyBoundIndex = Array.IndexOf(lowerLevelBounds.Frequencies, frequency);
            if (frequencyBoundIndex == -1)
            {
                return double.MaxValue;
            }

            // Rounded up to a tenth of a dB so the bound stays inside the safe area. For example,
            // 12.31 becomes 12.4.
            return ApproximateLevel(lowerLevelBounds.Values[frequencyBoundIndex], Math.Ceiling);
        }
        /// <summary>
        /// Gets the maximal allowed level for a frequency.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <returns>The bound value.</returns>
        public double GetUpperBound(double frequency)
        {
            if (upperLevelBounds == null)
            {
                return double.MinValue;
            }

            var frequencyBoundIndex = Array.IndexOf(upperLevelBounds.Frequencies, frequency);
            if (frequencyBoundIndex == -1)
            {
                return double.MinValue;
            }

            // The safety limit caps the curve value, which is then rounded down to a tenth. For
            // example, a limit of 100 and a curve value of 104.57 give 100, while a limit of 110
            // with the same curve value gives 104.5.
            return ApproximateLevel(Math.Min(soundLevelSafetyLimit, upperLevelBounds.Values[frequencyBoundIndex]), Math.Floor);
        }

        /// <summary>
        /// Adds the curves for the level bounds.
        /// </summary>

        protected virtual void AddLevelBoundsCurvesCore(AreaCurve boundsCurve, AreaCurve boundsCurveSafe)
        {
            // Either curve may be missing when no bounds have been supplied yet. Only the ones
            // present are drawn.
            if (boundsCurve != null)
            {
                boundsCurve.DisplayMarkers = false;
                boundsCurve.DisplayOnLegend = false;
                Curves.Add(boundsCurve);
            }

            if (boundsCurveSafe != null)
            {
                boundsCurveSafe.DisplayMarkers = false;
                boundsCurveSafe.DisplayOnLegend = false;
                Curves.Add(boundsCurveSafe);
            }
        }

        protected abstract double[] GetAudiologicalFrequencies();
        protected abstract bool IsMarkerDisplayed(AudiogramType type);
        protected abstract double AudiogramScaleLineStep { get; }
        protected abstract Func<Point, string, string> GetAudiogramToolTip(string curveType);

        protected virtual IEnumerable<AudiogramType> DisplayedAudiogramTypes { get; } = new[] { AudiogramType.Ac, AudiogramType.Bc, AudiogramType.InSitu };

        /// <summary>
        /// Invoked when the talk-over mode of the graph data context has changed.
        /// </summary>
        protected virtual void OnIsInTalkOverChanged()
        {
        }

        /// <summary>
        /// Invoked when the activation mode of the graph data context has changed.
        /// </summary>
        protected virtual void OnIsEnabledChanged()
        {
        }

        /// <summary>
        /// Invoked when the simulation mode of the graph data context has changed.
        /// </summary>
        protected virtual void OnIsInSimulationChanged()
        {
        }

        protected void RequestSideChange()
        {
            ChangeSideRequested?.Invoke(this, new EventArgs<StrictSide>(side));
        }

        /// <summary>
        /// The empty delegate means the event is never null. The null check in RequestSideChange is
        /// only a second guard.
        /// </summary>
        public event EventHandler<EventArgs<StrictSide>> ChangeSideRequested = delegate { };

        #region Private Methods

        private void OnInSituPointsCollectionChanged(object sender, EventArgs e)
        {
            // Only the InSitu curve is replaced, so the bounds and stimulus overlays keep their
            // place in the list. The new curve is added at the end.
            var inSituCurve = Curves.FirstOrDefault(x => x.CurveType == UiCurveType.InSitu.ToString());

            // Remove existing curve
            if (inSituCurve != null)
            {
                Curves.Remove(inSituCurve);
            }

            var inSituAudiogram = audiogramSet[AudiogramType.InSitu];
            AddCurve(UiCurveType.InSitu.ToString(), inSituAudiogram, IsMarkerDisplayed(AudiogramType.InSitu));

            // now manage the potential "not stored" displayed stimulus curves event though
            // those events are not triggered  
            var currentStimulus = audiometrySource.Stimulus[side];
            // When the new audiogram now holds the stimulus level at its frequency, the stimulus
            // is re-tagged as stored. Replacing it raises StimulusChanged, which redraws the
            // marker in the stored style.
            if (currentStimulus != null && inSituAudiogram.ContainsPointLevel(currentStimulus.Frequency, currentStimulus.Value))
            {
                audiometrySource.Stimulus[side] = new AudiogramPoint()
                {
                    Frequency = currentStimulus.Frequency,
                    Value = currentStimulus.Value,
                    MeasurementPointTag = IsaMarkerType.StimulusFrequencyStoredMarker.ToString()
                };
            }
        }

        /// <summary>
        /// Invoked when the stimulus point has changed.
        /// </summary>
        private void OnStimulusPointChanged(object sender, EventArgs e)
        {
            // Removing before adding keeps at most one set of stimulus curves on the graph.
            RemoveOldStimulusMarkersIfAny();
            AddStimulusCurves();
        }

        /// <summary>
        /// Invoked when the graph data context leaves or returns from an IsCurrent state.
        /// </summary>
        private void OnIsCurrentChanged()
        {
            // Stimulus curves are drawn only for the current side, so a change of this flag needs
            // a full rebuild.
            UpdateAll();
        }

        /// <summary>
        /// Determines whether the set no response measurement point tag command can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, otherwise false.</returns>
        private bool CanExecuteSetNoResponseMeasurementPointTag()
        {
            if (IsInTalkOverMode || IsInSimulationMode)
            {
                return false;
            }

            // Both the masked and unmasked variants are tested, so the command is offered only
            // when neither tag is already set on the clicked point. It is also disabled when the
            // clicked frequency has no stored point.
            return IsMeasurementPointTagDifferentThan(nameof(IsaMarkerType.UnmaskedNoResponse)) &&
                   IsMeasurementPointTagDifferentThan(nameof(IsaMarkerType.MaskedNoResponse));
        }

        /// <summary>
        /// Executes the set no response measurement point tag command.
        /// </summary>
        private void ExecuteSetNoResponseMeasurementPointTag()
        {
            // This always writes the unmasked variant, even when the point had a masked tag
            // before.
            UpdatePointMeasurementPointTag(nameof(IsaMarkerType.UnmaskedNoResponse));
        }

        /// <summary>
        /// Determines whether the set unmeasurable measurement point tag command can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, otherwise false.</returns>
        private bool CanExecuteSetUnmeasurableMeasurementPointTag()
        {
            if (IsInTalkOverMode || IsInSimulationMode)
            {
                return false;
            }

            return IsMeasurementPointTagDifferentThan(nameof(IsaMarkerType.UnmaskedUnmeasurable)) &&
                   IsMeasurementPointTagDifferentThan(nameof(IsaMarkerType.MaskedUnmeasurable));
        }

        /// <summary>
        /// Executes the set unmeasurable measurement point tag command.
        /// </summary>
        private void ExecuteSetUnmeasurableMeasurementPointTag()
        {
            UpdatePointMeasurementPointTag(nameof(IsaMarkerType.UnmaskedUnmeasurable));
        }

        /// <summary>
        /// Determines whether the remove measurement point tag command can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, otherwise false.</returns>
        private bool CanExecuteRemoveMeasurementPointTag()
        {
            if (IsInTalkOverMode || IsInSimulationMode)
            {
                return false;
            }

            // A null tag, Unmasked or Masked counts as already having no special tag, so the
            // command is offered only for the other tags.
            return IsMeasurementPointTagDifferentThan(null) &&
                   IsMeasurementPointTagDifferentThan(nameof(IsaMarkerType.Unmasked)) &&
                   IsMeasurementPointTagDifferentThan(nameof(IsaMarkerType.Masked));
        }

        /// <summary>
        /// Executes the remove measurement point tag command.
        /// </summary>
        private void ExecuteRemoveMeasurementPointTag()
        {
            UpdatePointMeasurementPointTag(nameof(IsaMarkerType.Unmasked));
        }

        /// <summary>
        /// Determines whether the store value by mouse command can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, otherwise false.</returns>
        private bool CanExecuteStoreValue()
        {
            // The click point is needed because the stored value comes from the last click, not
            // from the stimulus.
            return lastClickedPoint != null && !IsInTalkOverMode && !IsInSimulationMode;
        }

        /// <summary>
        /// Executes the store value by mouse command.
        /// </summary>
        private void ExecuteStoreValue()
        {
            // lastClickedPoint holds the grid values from the click. If that click was outside the
            // ISA frequencies, it holds whatever the axis clamping produced.
            if (audiogramSet[AudiogramType.InSitu].ContainsPoint(lastClickedPoint.Frequency))
            {
                audiogramSet[AudiogramType.InSitu].UpdatePoint(lastClickedPoint.Frequency, lastClickedPoint.Value);
            }
            else
            {
                audiogramSet[AudiogramType.InSitu].AddPoint(lastClickedPoint.Frequency, lastClickedPoint.Value);
            }

            // if the stored point was also the stimulus point, it has to be updated as well
            var currentStimulus = audiometrySource.Stimulus[side];
            // The frequencies are compared with an epsilon. Both come from the same frequency
            // array, so equal grid points compare exactly.
            if (currentStimulus != null &&
                Math.Abs(lastClickedPoint.Frequency - currentStimulus.Frequency) < double.Epsilon &&
                audiogramSet[AudiogramType.InSitu].ContainsPoint(currentStimulus.Frequency))
            {
                // The stimulus moves to the stored level, yet it keeps the unstored marker tag.
                // The AudiogramChanged handler can re-tag it as stored afterwards.
                audiometrySource.Stimulus[side] = new AudiogramPoint()
                                                  {
                                                      Frequency = currentStimulus.Frequency,
                                                      Value = audiogramSet[AudiogramType.InSitu].GetPoint(currentStimulus.Frequency).Value,
                                                      MeasurementPointTag = IsaMarkerType.StimulusFrequencyMarker.ToString()
                                                  };
            }
        }

        /// <summary>
        /// Determines whether the clear value by mouse command can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, otherwise false.</returns>
        private bool CanExecuteClearValue()
        {
            if (lastClickedPoint == null || IsInTalkOverMode || IsInSimulationMode)
            {
                return false;
            }

            // Clearing is offered only when a point is stored at the clicked frequency.
            return audiogramSet[AudiogramType.InSitu].ContainsPoint(lastClickedPoint.Frequency);
        }

        /// <summary>
        /// Determines whether the clear value by key command can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, otherwise false.</returns>
        private bool CanExecuteClearValueByKey()
        {
            if (IsInTalkOverMode || IsInSimulationMode || audiometrySource?.Stimulus[side] == null)
            {
                return false;
            }

            // The keyboard variant works on the stimulus frequency instead of the last click, so
            // it needs no click beforehand.
            return audiogramSet[AudiogramType.InSitu].ContainsPoint(audiometrySource.Stimulus[side].Frequency);
        }

        /// <summary>
        /// Executes the clear value by mouse command.
        /// </summary>
        private void ExecuteClearValue()
        {
            // If the stored point is also the stimulus point, it has to be changed to the unstored version
            var currentStimulus = audiometrySource.Stimulus[side];
            // The stimulus is re-tagged before the point is removed. In that order the stimulus
            // shows as unstored once the audiogram change is reported.
            if (currentStimulus != null &&
                Math.Abs(lastClickedPoint.Frequency - currentStimulus.Frequency) < double.Epsilon &&
                audiogramSet[AudiogramType.InSitu].ContainsPointLevel(currentStimulus.Frequency, currentStimulus.Value))
            {
                audiometrySource.Stimulus[side] = new AudiogramPoint()
                                                  {
                                                      Frequency = currentStimulus.Frequency,
                                                      Value = currentStimulus.Value,
                                                      MeasurementPointTag = IsaMarkerType.StimulusFrequencyMarker.ToString()
                                                  };
            }

            audiogramSet[AudiogramType.InSitu].RemovePoint(lastClickedPoint.Frequency);
        }

        /// <summary>
        /// Executes the clear value by key command.
        /// </summary>
        private void ExecuteClearValueByKey()
        {
            var currentStimulus = audiometrySource.Stimulus[side];

            // If the stored point is also the stimulus point, it has to be changed to the unstored version
            if (audiogramSet[AudiogramType.InSitu].ContainsPointLevel(currentStimulus.Frequency, currentStimulus.Value))
            {
                audiometrySource.Stimulus[side] = new AudiogramPoint()
                {
                    Frequency = currentStimulus.Frequency,
                    Value = currentStimulus.Value,
                    MeasurementPointTag = IsaMarkerType.StimulusFrequencyMarker.ToString()
                };
            }

            // Any stored point at the stimulus frequency is removed, even if its level differs
            // from the stimulus level.
            audiogramSet[AudiogramType.InSitu].RemovePoint(currentStimulus.Frequency);
        }

        /// <summary>
        /// Determines whether the graph click can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, otherwise false.</returns>
        private bool CanExecuteGraphClick(GraphMouseButtonEventArgs e)
        {
            // The event args are not inspected, so clicks with any mouse button are accepted.
            return !IsInTalkOverMode && !IsInSimulationMode;
        }

        /// <summary>
        /// Executes the graph Click.
        /// </summary>
        private void ExecuteGraphClick(GraphMouseButtonEventArgs e)
        {
            // We still have no access to the core's Sessions representation, hence the bubbling pattern to
            // request making the side the current side before updating the graph.
            RequestSideChange();

            // The frequency is left unclamped here because RoundFrequencyValue snaps any value to
            // the nearest available frequency.
            var frequency = e.DataPoint.X;
            var level = e.DataPoint.Y;

            if (e.DataPoint.Y > YAxis.Maximum)
            {
                level = YAxis.Maximum;
            }
            else if (e.DataPoint.Y < YAxis.Minimum)
            {
                level = YAxis.Minimum;
            }

            // The result is ignored. If normalization fails, lastClickedPoint keeps the raw
            // frequency and the axis-clamped level.
            TryNormalizeAudiogramPoint(ref frequency, ref level);

            // This is recorded for every button, so a right-click sets the target of the
            // context-menu commands without moving the stimulus.
            lastClickedPoint = new AudiogramSupport.AudiogramPoint
                               {
                                   Frequency = frequency,
                                   Value = level
                               };

            if (e.MouseButtonEventArgs.ChangedButton == MouseButton.Left)
            {
                // The raw coordinates are passed on, and UpdateStimulusPoint normalizes them
                // itself.
                UpdateStimulusPoint(e.DataPoint.X, e.DataPoint.Y);
            }
        }

        private bool TryNormalizeAudiogramPoint(ref double frequency, ref double level)
        {
            if (upperLevelBounds == null || lowerLevelBounds == null)
            {
                return false;
            }

            // This is the same array passed to UpdateLevelBounds as availableFrequencies, so the
            // snapped frequency below can be found in it.
            var availableFrequenciesForIsa = upperLevelBounds.Frequencies;

            if (availableFrequenciesForIsa == null)
            {
                return false;
            }

            // RoundFrequencyValue reads availableFrequencies. It is set together with the bounds,
            // so it is not null once the checks above pass.
            frequency = RoundFrequencyValue(frequency);

            var frequencyIndex = Array.IndexOf(availableFrequenciesForIsa, frequency);

            if (frequencyIndex == -1)
            {
                return false;
            }

            // lowerLevelBounds gives the lowest allowed level and upperLevelBounds, capped by the
            // safety limit, gives the highest. The local names are the reverse of that.
            var frequencyMaximumLevel = lowerLevelBounds.Values[frequencyIndex];
            var frequencyMinimumLevel = Math.Min(soundLevelSafetyLimit, upperLevelBounds.Values[frequencyIndex]);

            // If the safety limit falls below the lowest allowed level, there is no valid level at
            // this frequency and the point is rejected.
            if (frequencyMinimumLevel < frequencyMaximumLevel)
            {
                return false;
            }

            var lowerBound = ApproximateLevel(frequencyMaximumLevel, Math.Ceiling);
            var upperBound = ApproximateLevel(frequencyMinimumLevel, Math.Floor);

            // Only levels strictly inside the range are snapped to the step. A level exactly on a
            // bound stays on the bound, even when the bound is not a multiple of 5.
            if (level > lowerBound && level < upperBound)
            {
                level = RoundLevelValue(level);
            }

            // Snapping can move a level past a bound, so the clamp runs after it. For example,
            // with bounds 12.4 and 38.2, a level of 39 snaps to 40 and is clamped back to 38.2.
            if (level < lowerBound)
            {
                level = lowerBound;
            }
            else if (level > upperBound)
            {
                level = upperBound;
            }

            return true;
        }

        private double ApproximateLevel(double value, Func<double, double> roundFunc)
        {
            // This rounds to one decimal in the chosen direction. For example, 12.34 gives 12.4
            // with Ceiling and 12.3 with Floor.
            return roundFunc(value * 10) / 10.0;
        }

        /// <summary>
        /// Rounds a frequency value to the closest available frequency.
        /// </summary>
        /// <param name="frequency">The value of the frequency to round.</param>
        /// <returns>The closest available frequency.</returns>
        private double RoundFrequencyValue(double frequency)
        {
            // The nearest frequency in absolute distance wins. OrderBy is stable, so on a tie the
            // earlier array entry is used. First throws on an empty array.
            return availableFrequencies
               .Select(f => new { Value = f, Difference = Math.Abs(f - frequency) })
               .OrderBy(p => p.Difference)
               .First().Value;
        }

        /// <summary>
        /// Rounds a level value to set levels with a step of 5.
        /// </summary>
        /// <param name="value">The value of the level to round.</param>
        /// <returns>The rounded value.</returns>
        private static double RoundLevelValue(double value)
        {
            // Math.Round rounds halves to even. 37 gives 35, 38 gives 40, 37.5 gives 40, but 32.5
            // gives 30.
            return Math.Round(value / LevelStep) * LevelStep;
        }

        private void AddCommands()
        {
            // The commands are created in Initialize, so they are null before it runs.
            SetNoResponseMeasurementPointTagCommand = new RelayCommand(ExecuteSetNoResponseMeasurementPointTag, CanExecuteSetNoResponseMeasurementPointTag);
            SetUnmeasurableMeasurementPointTagCommand = new RelayCommand(ExecuteSetUnmeasurableMeasurementPointTag, CanExecuteSetUnmeasurableMeasurementPointTag);
            RemoveMeasurementPointTagCommand = new RelayCommand(ExecuteRemoveMeasurementPointTag, CanExecuteRemoveMeasurementPointTag);

            ClearValueByMouseCommand = new RelayCommand(ExecuteClearValue, CanExecuteClearValue);
            ClearValueByKeyCommand = new RelayCommand(ExecuteClearValueByKey, CanExecuteClearValueByKey);
            GraphClickCommand = new RelayCommand<GraphMouseButtonEventArgs>(ExecuteGraphClick, CanExecuteGraphClick);
            StoreValueByMouseCommand = new RelayCommand(ExecuteStoreValue, CanExecuteStoreValue);
        }

        /// <summary>
        /// Adds curves for an ISA.
        /// </summary>
        /// <param name="curveType">Type of the curve: either "Ac", "Bc" or "InSitu".</param>
        /// <param name="audiogram">The collection of points.</param>
        /// <param name="displayCurvePoints">Option to display the curve points on the graph.</param>
        private void AddCurve(string curveType, IEnumerable<AudiogramPoint> audiogram, bool displayCurvePoints)
        {
            // Only the three audiogram types are accepted. Any other curve type throws.
            if (!string.Equals(curveType, AudiogramType.Ac.ToString()) &&
                !string.Equals(curveType, AudiogramType.Bc.ToString()) &&
                !string.Equals(curveType, AudiogramType.InSitu.ToString()))
            {
                throw new ArgumentOutOfRangeException("curveType", string.Format(CultureInfo.InvariantCulture, "Curve type must be either '{0}', '{1}' or '{2}'", AudiogramType.Ac.ToString(), AudiogramType.Bc, AudiogramType.InSitu));
            }

            var newAudiogram = new List<GraphPoint>();

            foreach (var inSituPoint in audiogram)
            {
                var inSituGraphPoint = new GraphPoint(inSituPoint.Frequency, inSituPoint.Value);

                // A null tag keeps the GraphPoint's default marker.
                if (inSituPoint.MeasurementPointTag != null)
                {
                    inSituGraphPoint.MarkerName = inSituPoint.MeasurementPointTag;
                }

                newAudiogram.Add(inSituGraphPoint);
            }

            Curves.Add(new AudiogramCurve(newAudiogram, GetAudiogramToolTip(curveType))
            {
                CurveType = curveType,
                LabelKey = "String.Common.AudiogramType." + curveType,
                DisplayMarkers = displayCurvePoints,
                Side = side
            });
        }

        private void AddAnnotationCurves()
        {
            AddLevelBoundsCurves();
            AddDisabledFrequencyCurves();
        }

        private void AddDisabledFrequencyCurves()
        {
            // availableFrequencies stays null until UpdateLevelBounds has run. An empty array
            // would make Min throw below.
            if (availableFrequencies == null)
            {
                // An empty set yields the entire graph marked as "disabled" - therefore, display nothing
                return;
            }

            var lowestSampledAvailableIsaFrequency = availableFrequencies.Min();
            var highestSampledAvailableIsaFrequency = availableFrequencies.Max();
            var audiologicalSupportedFrequencies = GetAudiologicalFrequencies();

            // The shading runs from the axis start to the lowest ISA frequency, and only when the
            // audiological range reaches lower than that.
            if (lowestSampledAvailableIsaFrequency > audiologicalSupportedFrequencies.Min())
            {
                Curves.Add(new AreaCurve(
                    new[]
                    {
                        new GraphPoint(XAxis.Minimum, YAxis.Minimum),
                        new GraphPoint(lowestSampledAvailableIsaFrequency, YAxis.Minimum),
                    },
                    YAxis.Maximum)
                    {
                        CurveType = IsaCurveType.DisabledFrequencyBounds.ToString(),
                        DisplayMarkers = false,
                        DisplayOnLegend = false
                    });
            }

            // Likewise on the high side, up to the axis end.
            if (highestSampledAvailableIsaFrequency < audiologicalSupportedFrequencies.Max())
            {
                Curves.Add(new AreaCurve(
                    new[]
                    {
                        new GraphPoint(highestSampledAvailableIsaFrequency, YAxis.Minimum),
                        new GraphPoint(XAxis.Maximum, YAxis.Minimum),
                    },
                    YAxis.Maximum)
                    {
                        CurveType = IsaCurveType.DisabledFrequencyBounds.ToString(),
                        DisplayMarkers = false,
                        DisplayOnLegend = false
                    });
            }
        }

        /// <summary>
        /// Updates the level bounds.
        /// </summary>
        private void AddLevelBoundsCurves()
        {
            // The as cast gives null for a curve that is not an AreaCurve, and such a curve is
            // then skipped.
            var boundsCurve = uiCurvesBounds?.FirstOrDefault(lb => lb.CurveType.Equals(UiCurveType.InSituAudiometryBounds.ToString())) as AreaCurve;
            var boundsCurveSafe = uiCurvesBounds?.FirstOrDefault(lb => lb.CurveType.Equals(UiCurveType.InSituAudiometryBoundsSafe.ToString())) as AreaCurve;

            AddLevelBoundsCurvesCore(boundsCurve, boundsCurveSafe);
        }

        /// <summary>
        /// Adds two curves (one horizontal and one vertical) to display the stimulus accordingly.
        /// </summary>
        private void AddStimulusCurves()
        {
            var stim = audiometrySource.Stimulus[side];

            if (stim == null)
            {
                return;
            }

            // Only the current side shows its stimulus.
            if (!IsCurrent)
            {
                return;
            }

            // A horizontal guide at the stimulus level, across the whole X axis.
            Curves.Add(new Curve(
                new[]
                {
                    new GraphPoint(XAxis.Minimum, stim.Value),
                    new GraphPoint(XAxis.Maximum, stim.Value)
                })
                {
                    CurveType = IsaCurveType.StimulusGuides.ToString(),
                    DisplayMarkers = false,
                    DisplayOnLegend = false,
                    Side = side
                });

            // A vertical guide at the stimulus frequency, across the whole Y axis.
            Curves.Add(new Curve(
                new[]
                {
                    new GraphPoint(stim.Frequency, YAxis.Minimum),
                    new GraphPoint(stim.Frequency, YAxis.Maximum)
                })
                {
                    CurveType = IsaCurveType.StimulusGuides.ToString(),
                    DisplayMarkers = false,
                    DisplayOnLegend = false,
                    Side = side
                });

            // separate case for displaying markers
            var curveStyleType =
                stim.MeasurementPointTag == IsaMarkerType.StimulusFrequencyMarker.ToString()
                ? IsaCurveType.StimulusFrequency.ToString()
                : IsaCurveType.StimulusFrequencyStored.ToString();

            Curves.Add(new Curve(
                new[]
                {
                    new GraphPoint(stim.Frequency, stim.Value)
                    {
                        MarkerName = IsaMarkerType.StimulusFrequencyMarker.ToString()
                    }
                })
                {
                    CurveType = curveStyleType,
                    DisplayMarkers = true
                });
        }

        /// <summary>
        /// Removes the stimulus guides, stimulus marker, and stimulus stored marker (old ones) from the ISA graph.
        /// </summary>
        private void RemoveOldStimulusMarkersIfAny()
        {
            var stimulusGuidesCurves = Curves.Where(curve => curve.CurveType.Equals(IsaCurveType.StimulusGuides.ToString())).ToArray();
            Curves.RemoveRange(stimulusGuidesCurves);

            // SingleOrDefault throws if more than one such curve exists. Always removing before
            // adding keeps at most one.
            var stimulusCurvesToRemove = Curves.SingleOrDefault(curve => curve.CurveType.Equals(IsaCurveType.StimulusFrequency.ToString()));
            if (stimulusCurvesToRemove != null)
            {
                Curves.Remove(stimulusCurvesToRemove);
            }

            var stimulusStoreCurvesToRemove = Curves.SingleOrDefault(curve => curve.CurveType.Equals(IsaCurveType.StimulusFrequencyStored.ToString()));
            if (stimulusStoreCurvesToRemove != null)
            {
                Curves.Remove(stimulusStoreCurvesToRemove);
            }
        }

        /// <summary>
        /// Determines whether the target point has a measurement point tag different than the one in argument.
        /// </summary>
        /// <param name="tag">The measurement point tag.</param>
        /// <returns>Value indicating whether the target point has a measurement point tag different than the one in argument.</returns>
        private bool IsMeasurementPointTagDifferentThan(string tag)
        {
            var result = false;

            var inSituAudiogram = audiogramSet[AudiogramType.InSitu];

            // False is returned when there is no clicked point, so the tag commands are disabled
            // until a click.
            if (inSituAudiogram == null || lastClickedPoint == null)
            {
                return false;
            }

            var waitFrequency = lastClickedPoint.Frequency;

            if (inSituAudiogram.ContainsPoint(waitFrequency))
            {
                // string.Equals with two nulls gives true, so an untagged point matches a null
                // tag.
                result = !string.Equals(inSituAudiogram.GetPoint(waitFrequency)?.MeasurementPointTag, tag);
            }

            return result;
        }

        /// <summary>
        /// Updates the measurement point tag for the targeted point.
        /// </summary>
        /// <param name="measurementPointTag">The measurement point tag.</param>
        private void UpdatePointMeasurementPointTag(string measurementPointTag)
        {
            // lastClickedPoint must not be null here. The CanExecute checks ensure it before the
            // tag commands run.
            audiogramSet[AudiogramType.InSitu].UpdatePoint(lastClickedPoint.Frequency, measurementPointTag);
        }
        private void UpdateAspectRatio()
        {
            // The ratio depends on the X axis type, so it must be refreshed if that axis type
            // changes.
            AspectRatio = aspectRatioProvider.AspectRatio(XAxis.AxisType, nameof(Audiogram));
        }

        private void OnAspectRatioChanged(object sender, EventArgs e)
        {
            UpdateAspectRatio();
        }

        private void LogCurves()
        {
            if (Curves == null)
            {
                return;
            }

            foreach (var curve in Curves)
            {
                var curveText = new StringBuilder();
                curveText.AppendFormat(CultureInfo.InvariantCulture, "[ISA] Curve '{0}' on '{1}':", curve.CurveType, side);
                LogCurvePoints(curveText, curve.Points);

                // Bounds curves also log their two point lists, so both edges of the range appear
                // in the log.
                if (curve.CurveType == UiCurveType.InSituAudiometryBounds.ToString())
                {
                    var rangeCurve = (AreaCurve)curve;
                    curveText.AppendFormat(CultureInfo.InvariantCulture, "{2}[ISA] Curve '{0}-Lower' on '{1}':", UiCurveType.InSituAudiometryBounds, side, Environment.NewLine);
                    LogCurvePoints(curveText, rangeCurve.Points);

                    curveText.AppendFormat(CultureInfo.InvariantCulture, "{2}[ISA] Curve '{0}-Upper' on '{1}':", UiCurveType.InSituAudiometryBounds, side, Environment.NewLine);
                    LogCurvePoints(curveText, rangeCurve.Points2);
                }

                this.Logger().Info(curveText.ToString());
            }
        }

        private void LogCurvePoints(StringBuilder curveText, IList<GraphPoint> points)
        {
            if (points == null)
            {
                curveText.Append("<null>");
                return;
            }

            foreach (var point in points)
            {
                curveText.AppendFormat(CultureInfo.InvariantCulture, " [{0};{1}]", point.X, point.Y);
            }
        }
        #endregion
        #endregion
    }
}
