using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Exports one shared IProviderStrategy&lt;IInSituAudiometryManager&gt;; its Provider throws until
/// a provider is set.
/// </summary>
[Export(typeof(IProviderStrategy<IInSituAudiometryManager>), IsSingleton = true)]
internal class InSituAudiometryManagerProviderStrategy : BaseProviderStrategyImplementation<IInSituAudiometryManager>
{
}
