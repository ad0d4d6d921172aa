namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Arguments to hold Noise level range values.
    /// </summary>
    internal class NoiseLevelEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets minimum noise value.
        /// </summary>
        public Double MinimumNoiseValue { set; get; }

        /// <summary>
        /// Gets or sets maximum noise value.
        /// </summary>
        public Double MaximumNoiseValue { set; get; }

        /// <summary>
        /// Gets or sets noise level safe value.
        /// </summary>
        public Double NoiseLevelSafeValue { set; get; }

        /// <summary>
        /// Gets or sets noise value.
        /// </summary>
        public Double NoiseValue { set; get; }

        /// <summary>
        /// Gets or sets the noise level severity.
        /// </summary>
        public Severity NoiseLevelSeverity { set; get; }
    }
}
