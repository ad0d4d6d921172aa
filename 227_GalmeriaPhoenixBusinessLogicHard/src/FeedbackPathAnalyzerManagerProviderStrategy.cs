/*
 * Exports one shared IProviderStrategy<IFeedbackPathAnalyzerManager>, a slot whose Provider throws
 * until a provider is set.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

[Export(typeof(IProviderStrategy<IFeedbackPathAnalyzerManager>), IsSingleton = true)]
internal class FeedbackPathAnalyzerManagerProviderStrategy : BaseProviderStrategyImplementation<IFeedbackPathAnalyzerManager>
{
}
