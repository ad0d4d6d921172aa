using OxyPlot.Axes;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An axis with a logarithmic scale that is using audiological frequency values (125 - 8000).
    /// </summary>
    public class AudiologicalLogAxis : AxisBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AudiologicalLogAxis"/> class.
        /// </summary>
        public AudiologicalLogAxis()
        {
            // All drawing work is delegated to the OxyPlot axis implementation. This wrapper only
            // carries the WPF-side properties.
            this.InternalAxis = new AudiologicalLogAxisImplementation();
        }
    }
}
