/*
 * Shows help for a help id, and checks beforehand whether that id can be shown.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IHelpManager
{
    void ShowHelp(string helpId);

    bool CanShowHelp(string helpId);
}
