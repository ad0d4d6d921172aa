/*
 * Builds an IShouldClose for disconnecting from three inputs: the detected instruments list,
 * Sideable connection information and a fitting session provider.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;
using static Galmeria.Phoenix.CommonUI.Support.Entertainment.ConfirmationCloseEntertainment;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IShouldCloseEntertainmentFactory
    {
        IShouldClose CreateDisconnecting(
            IList<DetectInformation> detectedInstruments,
            Sideable<ConnectInfo> connectionInfos,
            IProvideFittingSession provideFittingSession);
    }
}
