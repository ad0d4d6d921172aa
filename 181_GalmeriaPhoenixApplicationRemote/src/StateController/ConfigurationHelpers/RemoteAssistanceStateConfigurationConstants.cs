/*
 * Names of state machine configurations: the default one and one for BAT tests.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.ConfigurationHelpers;

public static class RemoteAssistanceStateConfigurationConstants
{
    public const string DefaultConfiguration = "Default";
    public const string BATTestConfiguration = "BATTests";
}
