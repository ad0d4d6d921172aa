/*
 * Produces live measurement curves while a measurement runs by polling per-side curve sets on a
 * timer and pushing the non-empty ones to the device callback. Start stores the curve sets and
 * input level and starts one timer per measured side, and StopPreview disposes them. Each timer
 * tick turns that side's curves into spectra, logs them as sensor data and reports them if any
 * curve has values. Ticks run on thread pool threads, so the two side timers may fire at the same
 * time and read fields that Start replaces.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using System;
    using System.Collections.Generic;
    using ApplicationService.LoggingService;
    using Phoenix;

    internal class MeasurementPreviewCollector : IMeasurementPreviewCollector
    {
        /// <summary>
        /// Period of each side's timer in milliseconds. The first tick comes immediately because
        /// the due time is zero.
        /// </summary>
        private const int Interval = 300; // milliseconds
        private const string SensorName = "ClfsLiveCurves";

        private readonly ILogging logging;
        private readonly string clfsSessionId;
        private readonly IDeviceCallback deviceCallback;

        /// <summary>
        /// Curve sources per side, set by Start and read on every tick. StopPreview does not clear
        /// them.
        /// </summary>
        private Sideable<LiveCurvesSet> liveDataResolvers;
        private Sideable<System.Threading.Timer> timer;
        private LevelId level;

        public MeasurementPreviewCollector(ILogging logging, string clfsSessionId, IDeviceCallback deviceCallback)
        {
            this.logging = logging;
            this.clfsSessionId = clfsSessionId;
            this.deviceCallback = deviceCallback;
        }

        /// <summary>
        /// The new curve sets and level are stored before the old timers are stopped. A tick of an
        /// old timer that runs at this moment therefore already reads the new data.
        /// </summary>
        public void Start(Sideable<LiveCurvesSet> collectLiveData, Side measurementSide, LevelId measurementLevel)
        {
            this.level = measurementLevel;
            this.liveDataResolvers = collectLiveData;

            if (this.timer != null)
            {
                this.logging?.Error("Measurement Preview was not stopped correctly! Call StopPreview() first, before starting new preview.");
                this.StopPreview();
            }

            this.timer = new Sideable<System.Threading.Timer>();

            // Each timer's state argument is the strict side it serves, which the callback casts
            // back. Both starts two independent timers, and any other side value starts none,
            // leaving an empty timer pair.
            switch (measurementSide)
            {
                case Side.Left:
                    this.timer.Left = new System.Threading.Timer(this.OnTimerCallback, StrictSide.Left, 0, Interval);
                    break;

                case Side.Right:
                    this.timer.Right = new System.Threading.Timer(this.OnTimerCallback, StrictSide.Right, 0, Interval);
                    break;

                case Side.Both:
                    this.timer.Left = new System.Threading.Timer(this.OnTimerCallback, StrictSide.Left, 0, Interval);
                    this.timer.Right = new System.Threading.Timer(this.OnTimerCallback, StrictSide.Right, 0, Interval);
                    break;
            }
        }

        public void StopPreview()
        {
            if (this.timer != null)
            {
                this.timer.Left?.Dispose();
                this.timer.Right?.Dispose();
                this.timer = null;
            }
        }

        private void OnTimerCallback(object state)
        {
            // The field is read once into a local so the whole tick uses one set, even if Start
            // replaces it meanwhile.
            var liveResolvers = this.liveDataResolvers;
            if (liveResolvers == null)
            {
                return;
            }

            var strictSide = (StrictSide)state;
            // Only the tick's own side goes into the list. A null result means all three curves
            // were empty; it is removed, so the callback is skipped for that tick.
            var progress = new List<MeasurementBase>
            {
                this.GetProgress(strictSide, strictSide == StrictSide.Left ? liveResolvers.Left : liveResolvers.Right, this.level)
            };

            // remove nulls and send result
            progress.RemoveAll(p => p == null);
            if (progress.Count > 0)
            {
                this.deviceCallback.LiveProgressCurvesChanged(this.clfsSessionId, progress.ToArray());
            }
        }

        private MeasurementBase GetProgress(StrictSide strictSide, LiveCurvesSet data, LevelId levelId)
        {
            // Missing curves become an empty spectrum, so the length checks below need no null
            // tests.
            var empty = new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() };

            var ltass = data.LTASS?.ToSpectrum() ?? empty;
            var percentile30 = data.Percentile30?.ToSpectrum() ?? empty;
            var percentile99 = data.Percentile99?.ToSpectrum() ?? empty;

            var hasLtass = ltass.Values.Length > 0;
            var hasPercentile30 = percentile30.Values.Length > 0;
            var hasPercentile99 = percentile99.Values.Length > 0;

            // A measurement is built only if at least one curve has values, and empty curves are
            // set to null in it. For example, LTASS with values and no percentiles gives Ltass set
            // and both percentiles null.
            var result = (hasLtass || hasPercentile30 || hasPercentile99) ? new MeasurementBase { Ltass = hasLtass ? ltass : null, Percentile30 = hasPercentile30 ? percentile30 : null, Percentile99 = hasPercentile99 ? percentile99 : null, Side = strictSide, InputLevel = levelId, Slot = data.Slot } : null;

            // Logging runs on every tick, even when nothing is reported.
            this.LogProgress(strictSide, hasLtass, hasPercentile30, hasPercentile99, ltass, percentile30, percentile99);

            return result;
        }

        private void LogProgress(StrictSide side, bool hasLtass, bool hasPercentile30, bool hasPercentile99, Spectrum ltass, Spectrum percentile30, Spectrum percentile99)
        {
            if (hasLtass)
            {
                this.logging?.Sensor(ltass, SensorName, "Live curve - Measurement progress LTASS(" + side + ")");
            }

            if (hasPercentile30)
            {
                this.logging?.Sensor(percentile30, SensorName, "Live curve - Measurement progress Percentile30(" + side + ")");
            }

            if (hasPercentile99)
            {
                this.logging?.Sensor(percentile99, SensorName, "Live curve - Measurement progress Percentile99(" + side + ")");
            }
        }
    }
}
