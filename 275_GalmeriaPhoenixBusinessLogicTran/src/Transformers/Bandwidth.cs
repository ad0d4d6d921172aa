using System.Diagnostics;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// Encapsulates definitions of bandwidth options to facilitate comparison and logic decisions.
    /// </summary>
    [DebuggerDisplay("Bandwidth {MinFrequency}Hz - {MaxFrequency}Hz")]
    public class Bandwidth
    {
        /// <summary>
        /// The constructor is private, so only the static presets exist. Each preset property
        /// returns a new instance, so compare by frequencies, not by reference.
        /// </summary>
        private Bandwidth(int minFrequency, int maxFrequency)
        {
            MinFrequency = minFrequency;
            MaxFrequency = maxFrequency;
        }

        /// <summary>
        /// Gets the minimum frequency of this bandwidth.
        /// </summary>
        public int MinFrequency { get; }

        /// <summary>
        /// Gets the maximum frequency of this bandwidth.
        /// </summary>
        public int MaxFrequency { get; }

        /// <summary>
        /// Gets the 8kHz bandwidth.
        /// </summary>
        public static Bandwidth BandWidth8KHz => new Bandwidth(0, 8000);

        /// <summary>
        /// Gets the 10kHz bandwidth.
        /// </summary>
        public static Bandwidth BandWidth10KHz => new Bandwidth(0, 10000);
    }
}
