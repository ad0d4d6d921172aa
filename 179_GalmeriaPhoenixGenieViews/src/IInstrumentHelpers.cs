using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.RemoteAssistance.RpcMessages; (no part holds this namespace; nothing of it is used)
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.GenieViews.Utils;
// using Galmeria.Phoenix.GenieViews.DetectConnectView; (no part holds this namespace; nothing of it is used)
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Turns detection results into instrument data and the fitting-level options.
    /// </summary>
    public interface IInstrumentHelpers
    {
        InstrumentData GetInstrumentData(DetectInformation detectInfo);
        /// <summary>
        /// Besides the returned list, the out parameter gives the fitting-level item for the
        /// receiver.
        /// </summary>
        List<InstrumentFeatureItem> GetPossibleFittingLevel(HipcConfiguration hipcConfiguration, SmartSpeakerModuleData smartSpeakerModuleData, out InstrumentFeatureItem fittingLevelReceiver);
    }
}
