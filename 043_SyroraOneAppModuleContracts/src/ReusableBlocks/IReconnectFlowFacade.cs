namespace Syrora.OneApp.Module.Contracts.ReusableBlocks;

/// <summary>
/// Shows the reconnect screen unless every instrument is connected; the handler learns whether the connection came back.
/// </summary>
public interface IReconnectFlowFacade : IModuleFacade<CompletionHandler?>
{
}
