namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    using System;
    using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
    using Galmeria.Phoenix.CommonUI.Support;

    /// <summary>
    /// Class to handle Measurement Progress acquisition from the Firmware while Retired Earmold/Data Capture
    /// is in progress. This will not manage the measurement progress.
    /// </summary>
    internal class MeasurementProgressTimer : PollTimerBase
    {
        /// <summary>
        /// Default poll period in milliseconds passed to the timer base; callers may override it
        /// through the constructor.
        /// </summary>
        private const Int32 ProgressMonitorInterval = 100;

        private readonly Lazy<IFeedbackMeasurementManager> feedbackMeasurementManager;
        /// <summary>
        /// Evaluated on every tick, so polling always targets the session that is active at that
        /// moment rather than the one at construction.
        /// </summary>
        private readonly Func<String> activeSessionId;

        /// <summary>
        /// Measurement progress event handler.
        /// </summary>
        internal event EventHandler<MeasurementProgressEventArgs> OnMeasurementProgressChanged = (a, b) => { };

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementProgressTimer"/> class.
        /// </summary>
        /// <param name="feedbackMeasurementManager">feedback measurement manager instance.</param>
        /// <param name="activeSessionId">current fitting session guid id.</param>
        /// <param name="dispatcherTimerProvider">Timer Provider instance to override in UTs.</param>
        /// <param name="measurementPollInterval">The measurement progress poll interval.</param>
        public MeasurementProgressTimer(Lazy<IFeedbackMeasurementManager> feedbackMeasurementManager, Func<String> activeSessionId, ITimerProvider dispatcherTimerProvider, Int32 measurementPollInterval = ProgressMonitorInterval)
            : base(dispatcherTimerProvider, measurementPollInterval)
        {
            this.feedbackMeasurementManager = feedbackMeasurementManager;
            this.activeSessionId = activeSessionId;
        }

        /// <inheritdoc />
        protected override void Initialize()
        {
            // Base initialization runs first; the zero-progress notification then resets the
            // screen before the first tick can report a real value.
            base.Initialize();

            // Progress is set to zero when Retired Earmold/Data Capture is started.
            this.OnMeasurementProgressChanged(this, new MeasurementProgressEventArgs { Progress = 0 });
        }

        /// <summary>Check measurement progress and notify.</summary>
        protected override void TimerElapsed()
        {
            // The manager is resolved lazily on the first tick, so constructing the timer does not
            // create it.
            var progress = this.feedbackMeasurementManager.Value.GetMeasurementProgress(this.activeSessionId());
            this.OnMeasurementProgressChanged(this, new MeasurementProgressEventArgs { Progress = progress });
        }
    }
}
