using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Video
{
    /// <summary>
    /// Represents a service that detects audio input problems.
    /// </summary>
    [Export(typeof(IAudioInputProblemDetector))]
    public class AudioInputProblemDetector : IAudioInputProblemDetector, ILoggable
    {
        private readonly Lazy<IEventAggregator> eventAggregator;

        private readonly Lazy<ILogging<AudioInputProblemDetector>> logging;

        /// <summary>
        /// Once set, the detector ignores all later readings, so the event is published at most
        /// once per instance.
        /// </summary>
        private bool wasEventTriggered = false;

        /// <summary>
        /// With the default, the event fires on the 20th consecutive silent reading, for example
        /// readings 1 to 20 all at or below 1e-6.
        /// </summary>
        private const int DefaultZeroAudioLevelCountThreshold = 20;
        private int zeroAudioLevelCountThreshold;
        private int consecutiveZeroAudioLevelCounter = 0;

        /// <summary>
        /// Gets the logging.
        /// </summary>
        public ILogging Logging => this.logging?.Value;

        /// <summary>
        /// The object to lock for reading and writing audio threshold related data.
        /// </summary>
        private readonly object eventTriggeringLock = new object();

        /// <summary>
        /// Represents the audio level threshold for considering the audio level irrelevant, including <c>0</c>.
        /// </summary>
        /// <remarks>Provides the magnitude.
        /// It represents smallest value for the output when the selected device has no relevant audio input.
        /// Passing a value of <c>0</c> is an invalid argument in <see cref="Math.Log10"/>.
        /// While no audio is provided - less that is available to capture, the output level is always a negative value that we consider irrelevant.
        /// Once a device has audio availability the output level will be always a positive value.
        /// We want to detect a transition from a positive to negative level for a certain number of consecutive times.</remarks>
        private readonly float zeroAudioLevelThreshold = (float)Math.Pow(10, -6);

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioInputProblemDetector"/> class.
        /// </summary>
        /// <param name="eventAggregator">For publishing events.</param>
        /// <param name="logging">Logging mechanism.</param>
        [ImportingConstructor]
        public AudioInputProblemDetector(
            Lazy<IEventAggregator> eventAggregator,
            [Instance(IsOptional = true)]
            Lazy<ILogging<AudioInputProblemDetector>> logging = null)
        {
            this.eventAggregator = eventAggregator;
            this.zeroAudioLevelCountThreshold = DefaultZeroAudioLevelCountThreshold;
            this.logging = logging;
        }

        /// <summary>
        /// Sets the zero audio level count threshold.
        /// </summary>
        /// <remarks>This method intended to be used by tests.</remarks>
        /// <param name="newZeroAudioLevelCountThreshold">The new zero audio level count threshold.</param>
        internal void SetZeroAudioLevelCountThreshold(int newZeroAudioLevelCountThreshold)
        {
            this.zeroAudioLevelCountThreshold = newZeroAudioLevelCountThreshold;
        }

        /// <summary>
        /// Registers the audio input level.
        /// </summary>
        /// <param name="audioLevel">The audio input level.</param>
        public void RegisterAudioInputLevel(float audioLevel)
        {
            // This early exit and the counter updates below run without the lock. Only the publish
            // step is guarded, and it checks the flag again inside the lock.
            if (this.wasEventTriggered)
            {
                return;
            }

            if (audioLevel <= this.zeroAudioLevelThreshold)
            {
                // A single reading above the threshold resets the run, so only an unbroken run of
                // silent readings can reach the count threshold.
                ++this.consecutiveZeroAudioLevelCounter;
            }
            else
            {
                this.consecutiveZeroAudioLevelCounter = 0;
            }

            // The check uses >=, so a threshold of 0 or less triggers on the first reading, even
            // if that reading is loud.
            if (this.consecutiveZeroAudioLevelCounter >= this.zeroAudioLevelCountThreshold)
            {
                lock (this.eventTriggeringLock)
                {
                    if (this.wasEventTriggered)
                    {
                        return;
                    }

                    this.Log().Debug($"Triggering {nameof(OpenTokPublisherAudioInputProblemDetectedEvent)} " +
                                     $"after registering {this.consecutiveZeroAudioLevelCounter} consecutive audio levels below threshold: {this.zeroAudioLevelThreshold}.");

                    this.eventAggregator.Value.Publish(new OpenTokPublisherAudioInputProblemDetectedEvent());

                    // The flag is set after publishing, so if Publish throws, the flag stays false
                    // and a later reading can try to publish again.
                    this.wasEventTriggered = true;
                }
            }
        }
    }
}
