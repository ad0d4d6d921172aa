/*
 * Holds the module and action ids read from Noah arguments; null when absent.
 */
namespace Galmeria.Phoenix.ModuleApi.NoahProxy;

internal class NoahCommandLineArguments
{
    public int? ModuleId { get; set; }
    public int? ActionId { get; set; }
}
