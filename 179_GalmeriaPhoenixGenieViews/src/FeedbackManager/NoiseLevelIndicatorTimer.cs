namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
    using Galmeria.Phoenix.CommonUI.Support;

    /// <summary>
    /// Class to handle Noise Level indicator in Feedback Measurement.
    /// </summary>
    internal class NoiseLevelIndicatorTimer : PollTimerBase
    {
        /// <summary>
        /// Default noise poll period in milliseconds, three times longer than the progress poll
        /// default.
        /// </summary>
        private const Int32 NoiseLevelMonitorInterval = 300;

        private readonly Lazy<IFeedbackMeasurementManager> feedbackMeasurementManager;
        private readonly Func<String> activeSessionId;
        private NoiseLevelEventArgs noiseLevelEventArgs;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseLevelIndicatorTimer"/> class.
        /// </summary>
        /// <param name="feedbackMeasurementManager">feedback measurement manager instance.</param>
        /// <param name="activeSessionId">current fitting session guid id.</param>
        /// <param name="dispatcherTimerProvider">Timer Provider instance to override in UTs.</param>
        /// <param name="noiseLevelPollInterval">Noise Level poll interval to override in UTs.</param>
        public NoiseLevelIndicatorTimer(Lazy<IFeedbackMeasurementManager> feedbackMeasurementManager, Func<String> activeSessionId, ITimerProvider dispatcherTimerProvider, Int32 noiseLevelPollInterval = NoiseLevelMonitorInterval)
            : base(dispatcherTimerProvider, noiseLevelPollInterval)
        {
            this.feedbackMeasurementManager = feedbackMeasurementManager;
            this.activeSessionId = activeSessionId;
        }


        /// <summary>
        /// Noise level update notification handler.
        /// </summary>
        internal event EventHandler<NoiseLevelEventArgs> NoiseLevelChanged = (a, b) => { };

        /// <inheritdoc />
        protected override void Initialize()
        {
            base.Initialize();
            var sessionId = this.activeSessionId();
            // The Minimum rating supplies both ends of the display range, while the Safe rating
            // only supplies its upper level as the threshold for an error severity.
            var noiseMinRange = this.feedbackMeasurementManager.Value.GetNoiseLevelConfiguration(sessionId, NoiseRating.Minimum);
            var noiseMaxRange = this.feedbackMeasurementManager.Value.GetNoiseLevelConfiguration(sessionId, NoiseRating.Safe);
            // The same args instance is reused and mutated on every tick, so subscribers must not
            // hold on to it expecting earlier values.
            this.noiseLevelEventArgs = new NoiseLevelEventArgs
            {
                MinimumNoiseValue = noiseMinRange.MinLevel,
                MaximumNoiseValue = noiseMinRange.MaxLevel,
                NoiseLevelSafeValue = noiseMaxRange.MaxLevel,
            };
        }

        /// <summary>Check average noise and notify.</summary>
        protected override void TimerElapsed()
        {
            // On NoiseLevelFail the previous reading is kept so the indicator does not jump; any
            // other error drops the reading to the range minimum.
            this.noiseLevelEventArgs.NoiseValue = this.feedbackMeasurementManager.Value.GetNoiseLevel(this.activeSessionId())
                .OrElse(error => error == NoiseLevelError.NoiseLevelFail
                    ? this.noiseLevelEventArgs.NoiseValue
                    : this.noiseLevelEventArgs.MinimumNoiseValue);
            // Only a value strictly above the safe level is an error; a value equal to it still
            // reports OK.
            this.noiseLevelEventArgs.NoiseLevelSeverity = this.noiseLevelEventArgs.NoiseValue > this.noiseLevelEventArgs.NoiseLevelSafeValue ? Severity.Error : Severity.OK;
            this.NoiseLevelChanged(this, this.noiseLevelEventArgs);
        }

        /// <summary>
        /// executed right after the timer was stopped
        /// reset the noise level to zero
        /// and let the indicator know.
        /// </summary>
        protected override void Stopped()
        {
            base.Stopped();

            // Assumes Initialize has already created the args; the zero reading is pushed so the
            // indicator clears once polling stops.
            this.noiseLevelEventArgs.NoiseValue = 0;
            this.NoiseLevelChanged(this, this.noiseLevelEventArgs);
        }
    }
}
