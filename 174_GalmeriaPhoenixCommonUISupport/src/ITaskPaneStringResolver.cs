/*
 * Resolves a task pane label from its string id.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface ITaskPaneStringResolver
{
    string GetLabel(string id);
}
