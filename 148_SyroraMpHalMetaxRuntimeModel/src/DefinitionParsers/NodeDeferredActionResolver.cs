/*
 * Queues actions to run later, in the order they were added. The list is never cleared, so calling
 * ResolveActions twice runs every action again.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class NodeDeferredActionResolver : INodeDeferredActionResolver
{
    private readonly List<Action> nodeActions = [];

    public void AddResolveAction(Action resolveAction)
    {
        nodeActions.Add(resolveAction);
    }

    public void ResolveActions()
    {
        foreach (var nodeAction in nodeActions)
        {
            nodeAction();
        }
    }
}
