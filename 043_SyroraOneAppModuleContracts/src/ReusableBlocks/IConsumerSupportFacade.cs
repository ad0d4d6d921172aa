/*
 * Inherits only the parameterized Start, taking ConsumerSupportNavigationParameter, and adds an
 * asynchronous boolean query.
 */
namespace Syrora.OneApp.Module.Contracts.ReusableBlocks;

public interface IConsumerSupportFacade : IModuleFacade<ConsumerSupportNavigationParameter>
{
  Task<bool> IsConsumerSupportAvailable();
}
