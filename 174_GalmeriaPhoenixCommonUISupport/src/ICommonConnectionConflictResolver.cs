/*
 * Contract exposing per-side connection info and resolving a different-settings conflict from
 * per-side setting selections.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public interface ICommonConnectionConflictResolver
    {
        Sideable<ConnectInfo> ConnectionInfo { get; }

        void ResolveDifferentSettingsConflict(Sideable<SettingSelection> actions, 
            object transferSettingsDecisionResult = null);
    }
}
