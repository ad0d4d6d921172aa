/*
 * Resolves a module by id, launches it with a caller's callback object, and closes it.
 */
using System.ServiceModel;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public interface IOfficeImcAccessor
  {
    ResolvedModule InitializeModuleForImc(int moduleId);

    ImcLaunchStatus LaunchImcModule(object clientCallbackObject);

    void CloseImcModule();
  }
}
