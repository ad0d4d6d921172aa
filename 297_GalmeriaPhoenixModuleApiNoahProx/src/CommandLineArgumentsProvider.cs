/*
 * Exposes the current process's command-line arguments, including the program name.
 */
namespace Galmeria.Phoenix.ModuleApi.NoahProxy;

internal class CommandLineArgumentsProvider : ICommandLineArgumentsProvider
{
    public string[] Arguments => System.Environment.GetCommandLineArgs();
}
