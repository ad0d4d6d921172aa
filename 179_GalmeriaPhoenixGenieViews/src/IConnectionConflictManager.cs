/*
 * Extends ICommonConnectionConflictResolver with operations that update selected settings, return
 * a ConflictDecision, and resolve conflicts for a fitting session using Sideable connection and
 * newly detected information.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IConnectionConflictManager : ICommonConnectionConflictResolver
    {
        void UpdateSelectedSettings(Sideable<SettingSelection> newSelectedSettings);
        ConflictDecision Decision();
        void ResolveConflicts(string fittingSessionId, Sideable<ConnectInfo> connectInfo, Sideable<DetectInformation> newDetectInfo);
    }
}
