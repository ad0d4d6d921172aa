using System.Collections.Generic;

namespace Syrora.MpConfig
{
    /// <summary>
    /// Builds instruments from HIID properties supplied in Phoenix format.
    /// </summary>
    public interface IPhoenixAccessSupport
    {
        /// <summary>
        /// Create an branded instrument from the hiid properties from Phoenix
        /// </summary>
        /// <param name="hiidProperties">Phoenix provides them in a IReadOnlyDictionary&lt;string, object&gt;.</param>
        HearingDeviceConfiguration CreateBrandedInstrumentFromHiidProperties(IReadOnlyDictionary<string, object> hiidProperties);
    }
}
