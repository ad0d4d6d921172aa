/*
 * Connection conflict handler that accepts only DifferentSettings conflicts and resolves them by
 * picking the default-session settings for every side the resolver reports. Any other conflict
 * type returns false and leaves the resolver untouched.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export("UseSessionSettingsConflictHandler", new[] { typeof(IConnectionConflictHandler) }, IsSingleton = false)]
    public class UseSessionSettingsConflictHandler : ConnectionConflictHandlerBase
    {
        private readonly Lazy<ICommonConnectionConflictResolver> resolver;

        [ImportingConstructor]
        public UseSessionSettingsConflictHandler(
            Lazy<IConnectionConflictHandlersManager> connectionConflictHandlersManager,
            Lazy<ICommonConnectionConflictResolver> resolver
        ) : base(connectionConflictHandlersManager)
        {
            this.resolver = resolver;
        }

        // A new array is built on each access; adding a type here makes TryHandle accept it.
        private ConnectConflictType[] resolvesConflicts => new[]
        {
            ConnectConflictType.DifferentSettings,
        };

        public override bool TryHandle(ConnectConflictType type)
        {
            if (!resolvesConflicts.Contains(type))
                return false;

            var selectionToExecute = new Sideable<SettingSelection>();
            // With no sides reported the selection stays empty, yet it is still passed on and the
            // method returns true.
            foreach (var side in resolver.Value.ConnectionInfo.StrictSides())
            {
                selectionToExecute.Assign(side, SettingSelection.FromDefaultSession);
            }

            resolver.Value.ResolveDifferentSettingsConflict(selectionToExecute, null);

            return true;
        }
    }
}
