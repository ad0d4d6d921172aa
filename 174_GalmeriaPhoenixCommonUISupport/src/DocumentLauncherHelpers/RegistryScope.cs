/*
 * Three registry scopes: classes root, current user and local machine.
 */
namespace Galmeria.Phoenix.CommonUI.Support.DocumentLauncherHelpers
{
    public enum RegistryScope
    {
        ClassesRoot,
        CurrentUser,
        LocalMachine
    }
}
