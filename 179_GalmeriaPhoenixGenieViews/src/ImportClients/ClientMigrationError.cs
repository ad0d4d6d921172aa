using System.Collections.Generic;
using Galmeria.Phoenix.GenieViews.ClientList;

namespace Galmeria.Phoenix.GenieViews.ImportClients
{
    /// <summary>
    /// One migration error of an imported client, shown as a child row under the client.
    /// </summary>
    public class ClientMigrationError : HierarchicalItem
    {
        public ClientMigrationError(string message)
        {
            Message = message;
        }

        public string Message { get; }

        public override string Description => Message;

        public override IEnumerable<IHierarchicalItem> Children => null;

        public override bool Contains(string[] predicate)
        {
            return Parent.Contains(predicate);
        }

        protected override void SetIsParentSelectedForLoadedChildren(bool isSelected)
        {
        }
    }
}
