using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Exports one shared IProviderStrategy&lt;IWriteImageManager&gt;; set its Provider before any read
/// succeeds.
/// </summary>
[Export(typeof(IProviderStrategy<IWriteImageManager>), IsSingleton = true)]
internal class WriteImageManagerProviderStrategy : BaseProviderStrategyImplementation<IWriteImageManager>
{
}
