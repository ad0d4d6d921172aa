
/*
 * Supplies the action activity definitions available for one session and port.
 */
namespace Syrora.MpHal.WorkflowProcessor
{
    internal interface IActionDefinitionProvider
    {
        ActionActivityDefinition[] GetActionDefinitions(string sessionId, string port);
    }
}
