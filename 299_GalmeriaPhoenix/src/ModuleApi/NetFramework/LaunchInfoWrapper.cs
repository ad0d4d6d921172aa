/*
 * Exposes a module-API LaunchInfo as ILaunchInfo and reports the action the launch carried, if
 * any.
 */
using System.Threading.Tasks;
using Himsa.Noah.Modules;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class LaunchInfoWrapper : ILaunchInfo
    {
        private readonly LaunchInfo launchInfo;

        public LaunchInfoWrapper(LaunchInfo launchInfo)
        {
            this.launchInfo = launchInfo;
        }

        public int? GetActionId()
        {
            // A launch without an action yields null rather than an id of 0.
            if (launchInfo.Action != null)
            {
                return launchInfo.Action.Id;
            }

            return null;
        }

        public Task<IAction> GetAction()
        {
            var action = launchInfo.Action;
            if (action == null)
            {
                // GetAction likewise completes with null here; otherwise it creates a fresh
                // ActionWrapper on each call.
                return Task.FromResult<IAction>(null);
            }

            return Task.FromResult<IAction>(new ActionWrapper(action));
        }
    }
}
