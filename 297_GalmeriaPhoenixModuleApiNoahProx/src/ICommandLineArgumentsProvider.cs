/*
 * Declares two internal contracts: one exposing raw argument strings, one supplying a
 * NoahCommandLineArguments object.
 */
namespace Galmeria.Phoenix.ModuleApi.NoahProxy
{
    internal interface ICommandLineArgumentsProvider
    {
        string[] Arguments { get; }
    }

    internal interface INoahCommandLineArgumentsProvider
    {
        NoahCommandLineArguments GetNoahArguments();
    }
}
