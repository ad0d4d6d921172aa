/*
 * Declares two Start overloads: the inherited one for TroubleshootingParameter and a generic one
 * for TroubleshootingParameter<T>.
 */
namespace Syrora.OneApp.Module.Contracts.Troubleshooting;

public interface ITroubleshootingFacade : IModuleFacade<TroubleshootingParameter>
{
  Task Start<T>(TroubleshootingParameter<T> parameter);
}
