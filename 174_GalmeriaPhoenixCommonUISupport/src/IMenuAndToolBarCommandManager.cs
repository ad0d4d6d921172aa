/*
 * Answers, for a command id string, whether a menu or toolbar command can execute and whether it
 * is available.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IMenuAndToolBarCommandManager
{
    bool CanExecute(string commandId);

    bool IsAvailable(string commandId);
}
