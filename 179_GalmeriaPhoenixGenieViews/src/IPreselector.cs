using System.Collections.Generic;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Returning true tells the caller to ignore this detection result, for example an intermediate
    /// one while fullDetection is false.
    /// </summary>
    public interface IPreselector
    {
        /// <summary>
        /// Update preselection after detection is performed
        /// </summary>
        /// <param name="instruments">Detected instruments</param>
        /// <param name="fullDetection">Flag telling whether detection is finished</param>
        /// <returns>True when detection should be ignored otherwise false</returns>
        bool UpdatePreselection(IReadOnlyCollection<InstrumentData> instruments, bool fullDetection);
    }
}
