/*
 * Computes per-bin loudness and frequency statistics for scenes in a self-rescheduling background
 * loop. CalculateForScene snapshots a scene into a CalculationMetadata of weighted buffer
 * transforms. Change batches arriving later are folded by ApplyMetadataChanges into new metadata
 * that share the same Results subject. Each per-scene stream is pushed into calculationStream,
 * which feeds the OrderedQueue toCalculate. DoLoop takes the first unfinished metadata from that
 * queue and runs one chunk: up to 50 time bins and 2 frequency bins. It waits 100 ms only when
 * nothing is pending. Every calculation mixes its sounds through the three shared 220500-float
 * buffers, one chunk per loop iteration.
 */
namespace Syrora.SoundStudio.SoundStatistics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using Concurrent;
    using Data;
    using Data.Observables;
    using Data.PlayerInterfaces;
    using Observables;
    using Registration;

    [Component(Lifecycle.Singleton)]
    internal class StatisticsManager : Interfaces.IStatisticsManager, IDisposable
    {
        #region Constants
        /// <summary>
        /// A bin is 4410 samples, which is 0.1 s at the 44100 Hz rate below. Bin counts come from
        /// integer division, so a trailing partial bin is dropped.
        /// </summary>
        private const int SamplesPerBin = 4410;
        private const int SampleRate = 44100;
        /// <summary>
        /// Chunk sizes per loop iteration. A time chunk of 50 bins needs 50 × 4410 = 220500
        /// samples, which is exactly the size of the shared buffers.
        /// </summary>
        private const int TimeBinsAtOnce = 50;
        private const int FreqBinsAtOnce = 2;
        private const int IdleLoopDelayMilliseconds = 100;
        #endregion
        #region Private fields
        private readonly ISchedulerProvider schedulerProvider;
        private readonly IFourierCalculator calculator;
        private readonly IDeciBelFullScaleConverter dbConverter;
        /// <summary>
        /// A factory rather than an instance: each ToTransform call creates its own weight
        /// calculator and captures it in the transformation closure.
        /// </summary>
        private readonly Func<ISoundWeightCalculator> weightCalculator;
        private readonly IVolumeSmoothingProvider smoothingProvider;

        private readonly OrderedQueue<CalculationMetadata> toCalculate;
        /// <summary>
        /// readBuffer receives one transform's raw samples, accumulateBuffer that transform's
        /// weighted output, and outputBuffer the sum over all transforms. All calculations share
        /// these buffers.
        /// </summary>
        private readonly float[] readBuffer = new float[220500];
        private readonly float[] accumulateBuffer = new float[220500];
        private readonly float[] outputBuffer = new float[220500];

        /// <summary>
        /// Guards creation and disposal of loopControl. Scene registration locks registeredScenes
        /// itself.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Holds one metadata stream per scene, so repeated CalculateForScene calls reuse it
        /// instead of taking a new snapshot.
        /// </summary>
        private readonly Dictionary<ObservableScene, InterruptibleObservable<CalculationMetadata>> registeredScenes = new Dictionary<ObservableScene, InterruptibleObservable<CalculationMetadata>>();
        private readonly Subject<IObservable<CalculationMetadata>> calculationStream = new Subject<IObservable<CalculationMetadata>>();
        private IDisposable loopControl;
        /// <summary>
        /// Written by HintProgress without a lock, and read once at the start of each DoLoop pass.
        /// </summary>
        private double progress;

        #endregion
        #region Constructors
        public StatisticsManager(ISchedulerProvider schedulerProvider, IFourierCalculator calculator, IDeciBelFullScaleConverter dbConverter, Func<ISoundWeightCalculator> weightCalculator, IVolumeSmoothingProvider smoothingProvider)
        {
            this.schedulerProvider = schedulerProvider;
            this.calculator = calculator;
            this.dbConverter = dbConverter;
            this.weightCalculator = weightCalculator;
            this.smoothingProvider = smoothingProvider;
            // The calculator is configured with the same bin size and rate that Initialize uses to
            // split buffers into bins.
            this.calculator.Initialize(SamplesPerBin, SampleRate);
            this.toCalculate = new OrderedQueue<CalculationMetadata>(this.calculationStream);
        }
        #endregion
        #region Methods
        public IObservable<Interfaces.IStatisticsResult> CalculateForScene(ObservableScene scene)
        {
            lock (this.registeredScenes)
            {
                // A scene that is already registered keeps its existing stream, but that stream is
                // still pushed into calculationStream again below.
                if (!this.registeredScenes.TryGetValue(scene, out InterruptibleObservable<CalculationMetadata> calculationObservable))
                {
                    CalculationMetadata initialMetadata = TakeSnapshot(scene);
                    // The stream first emits the snapshot, then emits change batches gathered
                    // until 200 ms of inactivity. Scan folds each batch onto the previous
                    // metadata, so every emission is a complete, updated CalculationMetadata.
                    calculationObservable = new InterruptibleObservable<CalculationMetadata>(
                        // I. Provide initial metadata and subscribe to trigger for updating metadata.
                        Observable.Concat(
                            Observable.Return(initialMetadata),
                            // Some triggers immediately announce change before editing it's properties. For example ObservableMovementBase.Merge announces change and only then sets Intersected property.
                            // To avoid recalculating temporary setting this "idle-trigger" is applied.
                            scene.ChangeSource.BufferUntilInactive(TimeSpan.FromMilliseconds(200))
                                .Scan(initialMetadata, ApplyMetadataChanges)));

                    this.registeredScenes.Add(scene, calculationObservable);
                }

                this.calculationStream.OnNext(calculationObservable);
            }

            // Start runs outside the registeredScenes lock and does nothing if the loop is already
            // scheduled.
            this.Start();
            // Results is a ReplaySubject with a buffer of 1, so a late subscriber still receives
            // the most recent IStatisticsResult.
            return this.toCalculate.First().Results;
        }

        public void RemoveCalculation(ObservableScene scene)
        {
            lock (this.registeredScenes)
            {
                // Unknown scenes are ignored. A known scene is interrupted and disposed only after
                // it is removed from the dictionary, all under the registration lock.
                if (this.registeredScenes.TryGetValue(scene, out InterruptibleObservable<CalculationMetadata> calculationObservable))
                {
                    this.registeredScenes.Remove(scene);
                    calculationObservable.Interrupt();
                    calculationObservable.Dispose();
                }
            }
        }

        public void HintProgress(double progress)
        {
            this.progress = progress;
        }

        /// <summary>
        /// Nothing is torn down unless Start has scheduled the loop. The repeated check under
        /// locker mirrors the pattern in Start.
        /// </summary>
        public void Dispose()
        {
            if (this.loopControl == null)
            {
                return;
            }

            lock (this.locker)
            {
                if (this.loopControl == null)
                {
                    return;
                }

                this.loopControl.Dispose();
                this.calculationStream.Dispose();
                this.toCalculate.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds the transform list from three parallel lists: the scene objects, copies of
        /// their variable dictionaries, and their transformations. A null transformation marks an
        /// entry to rebuild. For example, with transforms [A, B] and the batch {Add C, Change
        /// B.Volume}, B and C end up null. The loop then rebuilds B from its updated variables,
        /// appends C, and keeps A unchanged.
        /// </summary>
        private CalculationMetadata ApplyMetadataChanges(CalculationMetadata metadata, IList<IStatisticsImpactingProperty> propertyChanges)
        {
            List<CalculationMetadata.BufferTransform> transforms = metadata.BufferTransforms.ToList();
            List<object> relatedObjects = transforms.Select(s => s.Key).ToList();
            List<Dictionary<string, object>> variables = transforms.Select(s => s.Variables.ToDictionary(k => k.Key, v => v.Value)).ToList();
            List<CalculationMetadata.Transformation> transformations = transforms.Select(s => s.Transformation).ToList();
            foreach (IStatisticsImpactingProperty change in propertyChanges)
            {
                // An added object starts with a null transformation and default variables, so the
                // loop below builds its transform.
                if (change.ChangeType == StatisitcsPropertyChangeType.Add)
                {
                    relatedObjects.Add(change.GetAs<object>());
                    transformations.Add(null);
                    variables.Add(this.CreateDefaultVariables(relatedObjects.Last()));
                }

                if (change.ChangeType == StatisitcsPropertyChangeType.Remove)
                {
                    object sourceObject = change.GetAs<object>();
                    // A Remove change must name an object already in the list. IndexOf returns -1
                    // otherwise, and RemoveAt then throws.
                    int removalIndex = relatedObjects.IndexOf(sourceObject);
                    relatedObjects.RemoveAt(removalIndex);
                    variables.RemoveAt(removalIndex);
                    transformations.RemoveAt(removalIndex);
                    // transforms can be shorter than relatedObjects when earlier Adds in the same
                    // batch appended objects that have no transform yet.
                    if (removalIndex < transforms.Count)
                    {
                        transforms.RemoveAt(removalIndex);
                    }
                }

                if (change.ChangeType == StatisitcsPropertyChangeType.Change)
                {
                    // The owner is matched by hash code against ParentHashCode. Changes with no
                    // matching object are dropped.
                    object parent = relatedObjects.FirstOrDefault(s => s.GetHashCode() == change.ParentHashCode);
                    if (parent != null)
                    {
                        int parentIndex = relatedObjects.IndexOf(parent);
                        variables[parentIndex][change.Name] = change.GetAs<object>();
                        transformations[parentIndex] = null;
                    }
                }
            }

            // Pads transforms with nulls up to the object count. Objects that are neither sound
            // nor background keep a null entry, which the final Where filters out.
            for (int i = 0; i < relatedObjects.Count; i++)
            {
                if (i >= transforms.Count)
                {
                    transforms.Add(null);
                }

                if (transformations[i] == null)
                {
                    if (relatedObjects[i] is ObservableSoundInScene soundInScene)
                    {
                        transforms[i] = this.ToTransform(soundInScene, variables[i]);
                    }
                    else if (relatedObjects[i] is ObservableBackgroundInScene background)
                    {
                        transforms[i] = this.ToTransform(background, variables[i]);
                    }
                }
            }

            // The copy constructor keeps the scene and Results subject but not the progress state,
            // so calculation restarts from bin 0 for the new transforms.
            return new CalculationMetadata(metadata, transforms.Where(t => t != null));
        }

        /// <summary>
        /// Holds one immutable set of transforms for a scene, plus that set's calculation progress.
        /// Pending bin lists are created lazily on the first DoCalculation call. Each call then
        /// drains part of those lists and publishes the values to ReplaySubjects, so subscribers
        /// that join late still receive every bin emitted so far.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Subject does not free any resource in it's Dispose method.")]
        internal class CalculationMetadata
        {
            /// <summary>
            /// Writes destBuffer samples localBin × 4410 through localBin × 4410 + 4409 from the
            /// matching sourceBuffer samples. bin is the absolute bin index, bins is the total bin
            /// count, and totalTime is in seconds.
            /// </summary>
            public delegate void Transformation(float[] sourceBuffer, float[] destBuffer, int bin, int binIndex, int bins, double totalTime);

            private readonly object parentScene;
            private readonly ReplaySubject<Tuple<int, float>> timeAmplitudeSubject = new ReplaySubject<Tuple<int, float>>();
            private readonly ReplaySubject<Tuple<int, float[]>> frequencyAmplitudeSubject = new ReplaySubject<Tuple<int, float[]>>();
            private readonly ReplaySubject<Interfaces.IStatisticsResult> results;
            private double totalTime;
            private int binCount;
            private BufferTransform[] transforms;
            /// <summary>
            /// Stays null until Initialize runs, and therefore also serves as the "initialized"
            /// flag.
            /// </summary>
            private List<int> pendingTimeBins;
            private List<int> pendingFrequencyBins;

            public CalculationMetadata(object parentScene, IEnumerable<BufferTransform> transforms)
            {
                this.parentScene = parentScene;
                this.transforms = transforms.ToArray();
                this.results = new ReplaySubject<Interfaces.IStatisticsResult>(1);
            }

            /// <summary>
            /// Gets new amplitude subjects and null pending lists. The next DoCalculation therefore
            /// reinitializes and publishes a fresh StatisticsResult on the shared Results subject.
            /// </summary>
            public CalculationMetadata(CalculationMetadata source, IEnumerable<BufferTransform> newTransforms)
            {
                this.parentScene = source.parentScene;
                this.results = source.results;
                this.transforms = newTransforms.ToArray();
            }

            public object Scene => this.parentScene;

            public bool Completed { get; private set; }

            public IEnumerable<BufferTransform> BufferTransforms => this.transforms;

            public ISubject<Interfaces.IStatisticsResult> Results => this.results;

            /// <summary>
            /// Completed becomes true once both pending lists are empty. With a buffer shorter than
            /// one bin, binCount is 0 and Completed becomes true on the first call without any bin
            /// being emitted.
            /// </summary>
            public void DoCalculation(StatisticsManager statisticsManager, IDeciBelFullScaleConverter dbConverter, IFourierCalculator calculator, double progress)
            {
                this.Initialize();

                this.CalculateTimeAmplitudeChunk(statisticsManager, dbConverter);
                this.CalculateFrequencyAmplitudeChunk(statisticsManager, calculator, progress);

                this.Completed = !this.pendingFrequencyBins.Any() && !this.pendingTimeBins.Any();
            }

            private void CalculateTimeAmplitudeChunk(StatisticsManager manager, IDeciBelFullScaleConverter dbConverter)
            {
                if (!this.pendingTimeBins.Any())
                {
                    return;
                }

                // Pending time bins form an ascending range consumed from the front, so each taken
                // batch is contiguous. For example, with 123 bins the chunks are 0–49, 50–99 and
                // then 100–122 (length 23).
                List<int> bins = this.pendingTimeBins.Take(TimeBinsAtOnce).ToList();
                this.pendingTimeBins = this.pendingTimeBins.Skip(TimeBinsAtOnce).ToList();
                int start = bins.First();
                int length = bins.Last() - start + 1;
                this.FillBuffer(manager, start, length);

                for (int i = 0; i < length; i++)
                {
                    // Each bin reports its peak mixed sample, converted to dBFS.
                    this.timeAmplitudeSubject.OnNext(Tuple.Create(start + i, dbConverter.ToDbfs(this.CalculateTimeAmplitudeForBin(manager.outputBuffer, i))));
                }

                if (!this.pendingTimeBins.Any())
                {
                    this.timeAmplitudeSubject.OnCompleted();
                }
            }

            private void CalculateFrequencyAmplitudeChunk(StatisticsManager manager, IFourierCalculator calculator, double progress)
            {
                if (!this.pendingFrequencyBins.Any())
                {
                    return;
                }

                // Starts near the renderer's position. For example, progress 0.4 with 120 bins
                // gives hintBin 48, so pending bins below 48 are skipped. If no pending bin lies
                // at or after the hint, selection wraps back to the earliest pending bins.
                int hintBin = (int)(progress * this.binCount);
                IEnumerable<int> selection = this.pendingFrequencyBins.SkipWhile(b => b < hintBin);
                if (!selection.Any())
                {
                    selection = this.pendingFrequencyBins;
                }

                List<int> bins = selection.Take(FreqBinsAtOnce).ToList();
                // bins is materialized before removal, so the lazy SkipWhile selection is not
                // re-enumerated over a list that is being changed.
                bins.ForEach(b => this.pendingFrequencyBins.Remove(b));

                int startBin = bins.First();
                int length = 0;
                // Groups the selected bins into contiguous runs so adjacent bins share one
                // FillBuffer call. For example, [48, 49] is filled once with length 2, while [50,
                // 53] is flushed as [50] inside the loop and [53] after it.
                foreach (int bin in bins)
                {
                    if (startBin + length - bin == 0)
                    {
                        length++;
                        continue;
                    }

                    this.FillBuffer(manager, startBin, length);
                    for (int i = 0; i < length; i++)
                    {
                        // GetFrequencyAmplitudeForBin receives the run-local index i, because
                        // FillBuffer places the run's first bin at the start of outputBuffer.
                        this.frequencyAmplitudeSubject.OnNext(Tuple.Create(startBin + i, calculator.GetFrequencyAmplitudeForBin(i, manager.outputBuffer)));
                    }

                    startBin = bin;
                    length = 1;
                }

                this.FillBuffer(manager, startBin, length);
                for (int i = 0; i < length; i++)
                {
                    this.frequencyAmplitudeSubject.OnNext(Tuple.Create(startBin + i, calculator.GetFrequencyAmplitudeForBin(i, manager.outputBuffer)));
                }

                if (!this.pendingFrequencyBins.Any())
                {
                    this.frequencyAmplitudeSubject.OnCompleted();
                }
            }

            private void Initialize()
            {
                if (this.pendingTimeBins != null)
                {
                    return;
                }

                int maxLength = 0;
                foreach (BufferTransform transform in this.transforms)
                {
                    using (IVolatileValueAccessor<ISoundBuffer> buffer = transform.Accessor.EnsureValid())
                    {
                        int length = buffer.Value.BufferLength;
                        if (length > maxLength)
                        {
                            maxLength = length;
                        }
                    }
                }

                // The longest buffer defines the timeline. For example, 529200 samples give 120
                // bins and a totalTime of 12 s.
                this.binCount = maxLength / SamplesPerBin;
                this.totalTime = maxLength / (double)SampleRate;

                this.pendingTimeBins = Enumerable.Range(0, this.binCount).ToList();
                this.pendingFrequencyBins = Enumerable.Range(0, this.binCount).ToList();
                // Announces the bin count and both streams before any chunk is computed.
                this.Results.OnNext(new StatisticsResult(this.binCount, this.timeAmplitudeSubject, this.frequencyAmplitudeSubject));
            }

            /// <summary>
            /// Mixes bins start through start + length − 1 into outputBuffer from index 0. For
            /// example, start 48 and length 2 read 8820 samples from offset 211680.
            /// accumulateBuffer is not cleared because the transformations overwrite every sample
            /// of each local bin.
            /// </summary>
            private void FillBuffer(StatisticsManager manager, int start, int length)
            {
                int offset = start * SamplesPerBin;
                int count = length * SamplesPerBin;
                // Only the part of outputBuffer used by this call is zeroed, so the sums below
                // start clean.
                Array.Clear(manager.outputBuffer, 0, count);
                foreach (BufferTransform transform in this.transforms)
                {
                    using (IVolatileValueAccessor<ISoundBuffer> buffer = transform.Accessor.EnsureValid())
                    {
                        buffer.Value.Read(offset, 0, count, manager.readBuffer, true);
                    }

                    for (int localBin = 0; localBin < length; localBin++)
                    {
                        transform.Transformation(manager.readBuffer, manager.accumulateBuffer, localBin + start, localBin, this.binCount, this.totalTime);
                    }

                    for (int i = 0; i < count; i++)
                    {
                        manager.outputBuffer[i] += manager.accumulateBuffer[i];
                    }
                }
            }

            /// <summary>
            /// Returns the largest signed sample in the bin, starting from 0. A bin whose samples
            /// are all negative therefore yields 0.
            /// </summary>
            private float CalculateTimeAmplitudeForBin(float[] values, int localBin)
            {
                float amplitude = 0;
                for (int i = localBin * SamplesPerBin; i < (localBin * SamplesPerBin) + SamplesPerBin; i++)
                {
                    if (values[i] > amplitude)
                    {
                        amplitude = values[i];
                    }
                }

                return amplitude;
            }

            /// <summary>
            /// Pairs a scene object with its weighting closure and sound buffer. It keeps the
            /// variables that ApplyMetadataChanges copies when it needs to rebuild the closure.
            /// </summary>
            internal class BufferTransform
            {
                public BufferTransform(object key, Transformation transformation, ISoundBufferAccessor accessor, IReadOnlyDictionary<string, object> variables)
                {
                    this.Key = key;
                    this.Transformation = transformation;
                    this.Accessor = accessor;
                    this.Variables = variables;
                }

                public object Key { get; }

                public Transformation Transformation { get; }

                public ISoundBufferAccessor Accessor { get; }

                public IReadOnlyDictionary<string, object> Variables { get; private set; }
            }

            private class StatisticsResult : Interfaces.IStatisticsResult
            {
                public StatisticsResult(int length, IObservable<Tuple<int, float>> timeAmplitudeResult, IObservable<Tuple<int, float[]>> frequencyObservableResult)
                {
                    this.Length = length;
                    this.TimeAmplitudeSequence = timeAmplitudeResult;
                    this.FrequencyAmplitudeSequnece = frequencyObservableResult;
                }

                public IObservable<Tuple<int, float[]>> FrequencyAmplitudeSequnece { get; }

                public int Length { get; }

                public IObservable<Tuple<int, float>> TimeAmplitudeSequence { get; }
            }
        }

        /// <summary>
        /// Builds the first metadata of a scene from its current sounds and background. Muted or
        /// parked sounds stay in the list with volume 0, so their buffer length still counts toward
        /// the bin count.
        /// </summary>
        private StatisticsManager.CalculationMetadata TakeSnapshot(ObservableScene scene)
        {
            List<CalculationMetadata.BufferTransform> transforms = new List<CalculationMetadata.BufferTransform>();
            ObservableSoundInScene[] sounds = scene.Sounds.ToArray();
            ObservableBackgroundInScene background = scene.Background;
            foreach (ObservableSoundInScene sound in sounds)
            {
                Dictionary<string, object> variables = this.CreateDefaultVariables(sound);
                variables["Movement"] = sound.Movement.Clone();
                variables["StartingCoordinates"] = sound.StartingCoordinates;
                variables["Volume"] = (sound.IsMuted || sound.IsInParkingSpace) ? 0 : sound.Volume;
                transforms.Add(this.ToTransform(sound, variables));
            }

            // A background contributes only when it exists and has a sound attached.
            if (background?.Sound != null)
            {
                Dictionary<string, object> variables = this.CreateDefaultVariables(background);
                variables["Volume"] = background.ActualVolume;
                transforms.Add(this.ToTransform(background, variables));
            }

            return new CalculationMetadata(scene, transforms);
        }

        /// <summary>
        /// Supplies the keys that ToTransform reads. Any other object type gets an empty
        /// dictionary, and that entry never becomes a transform.
        /// </summary>
        private Dictionary<string, object> CreateDefaultVariables(object source)
        {
            if (source is ObservableSoundInScene soundInScene)
            {
                return new Dictionary<string, object>
                {
                    { "Movement", soundInScene.Movement.Clone() },
                    { "StartingCoordinates", soundInScene.StartingCoordinates },
                    { "Volume", (soundInScene.IsMuted || soundInScene.IsInParkingSpace) ? 0 : soundInScene.Volume }
                };
            }

            if (source is ObservableBackgroundInScene backgroundSound)
            {
                return new Dictionary<string, object>
                {
                    { "Volume", backgroundSound.ActualVolume }
                };
            }

            return new Dictionary<string, object>();
        }

        private void Start()
        {
            if (this.loopControl != null)
            {
                return;
            }

            lock (this.locker)
            {
                if (this.loopControl != null)
                {
                    return;
                }

                // Uses the recursive Schedule overload, which runs DoLoop immediately and hands it
                // a callback that schedules the next pass after the given delay.
                this.loopControl = this.schedulerProvider.Default.Schedule(
                    TimeSpan.Zero,
                    new Action<Action<TimeSpan>>(this.DoLoop));
            }
        }

        private void DoLoop(Action<TimeSpan> reschedule)
        {
            // Reads the hint once, so the chunk below uses a single value even if HintProgress
            // runs concurrently.
            double calculationHint = this.progress;
            CalculationMetadata metadata = null;
            // Takes the first unfinished non-null entry in queue order. The hint survives only
            // when no completed entry comes before that entry.
            foreach (CalculationMetadata data in this.toCalculate.Where(i => i != null))
            {
                if (!data.Completed)
                {
                    metadata = data;
                    break;
                }

                // Only first unfinished calculation gets the hint
                calculationHint = 0;
            }

            TimeSpan suggestedDelay = TimeSpan.Zero;
            if (metadata != null)
            {
                metadata.DoCalculation(this, this.dbConverter, this.calculator, calculationHint);
            }
            else
            {
                suggestedDelay = TimeSpan.FromMilliseconds(IdleLoopDelayMilliseconds);
            }

            // Always reschedules: immediately after work, or after 100 ms when idle. The loop
            // stops only when loopControl is disposed.
            reschedule.Invoke(suggestedDelay);
        }

        /// <summary>
        /// Captures the movement, volume and coordinates when the transform is built. A later scene
        /// edit therefore needs ApplyMetadataChanges to create a new closure.
        /// </summary>
        private CalculationMetadata.BufferTransform ToTransform(ObservableSoundInScene osis, Dictionary<string, object> variables)
        {
            ObservableMovementBase movement = variables["Movement"] as ObservableMovementBase;
            double volume = (double)variables["Volume"];
            PolarHCPCoordinates2D coordinates = variables["StartingCoordinates"] as PolarHCPCoordinates2D;
            ISoundWeightCalculator soundWeightCalculator = this.weightCalculator();
            CalculationMetadata.Transformation transformation = (float[] input, float[] output, int bin, int localBin, int bins, double totalTime) =>
            {
                // For example, bin 30 of 120 with a totalTime of 12 s gives progress 0.25, so
                // position and smoothing are evaluated at 3 s.
                double progress = bin / (double)bins;
                PolarHCPCoordinates2D location = movement.CalculateLocation(coordinates, progress * totalTime, totalTime);
                double smoothing = volume * this.smoothingProvider.CalculateSmoothing(progress * totalTime, totalTime);
                float[] weights = soundWeightCalculator.CalculateWeights(location, false, smoothing);
                // The channel weights are summed into one gain, which is applied to all 4410
                // samples of the bin.
                float weight = weights.Sum();
                int start = localBin * SamplesPerBin;
                for (int i = start; i < start + SamplesPerBin; i++)
                {
                    output[i] = weight * input[i];
                }
            };

            ISoundBufferAccessor accessor = osis.Sound.SoundBuffer;
            return new CalculationMetadata.BufferTransform(osis, transformation, accessor, variables);
        }

        private CalculationMetadata.BufferTransform ToTransform(ObservableBackgroundInScene obis, Dictionary<string, object> variables)
        {
            double volume = (double)variables["Volume"];
            ISoundWeightCalculator soundWeightCalculator = this.weightCalculator();
            CalculationMetadata.Transformation transformation = (float[] input, float[] output, int bin, int localBin, int bins, double totalTime) =>
            {
                // The background is weighted at a fixed origin with the true flag and its volume.
                // The gain is the same for every bin but is recomputed on each call.
                float weight = soundWeightCalculator.CalculateWeights(new PolarHCPCoordinates2D(0, 0), true, volume).Sum();
                int start = localBin * SamplesPerBin;
                for (int i = start; i < start + SamplesPerBin; i++)
                {
                    output[i] = weight * input[i];
                }
            };

            ISoundBufferAccessor accessor = obis.Sound.SoundBuffer;
            return new CalculationMetadata.BufferTransform(obis, transformation, accessor, variables);
        }
        #endregion
    }
}
