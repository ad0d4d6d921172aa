/*
 * Creates a new CurvesProcessor on each Create call through the injected factory delegate, passing
 * on whether its action processor runs synchronously.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
	[Export(typeof(ICurvesProcessorFactory), IsSingleton = false)]
	public class CurvesProcessorFactory : ICurvesProcessorFactory
	{
		private readonly CurvesProcessor.Factory curvesProcessorFactory;

		[ImportingConstructor]
		public CurvesProcessorFactory(CurvesProcessor.Factory curvesProcessorFactory)
		{
			this.curvesProcessorFactory = curvesProcessorFactory;
		}

		public ICurvesProcessor Create(bool synchronous)
		{
			return curvesProcessorFactory(synchronous);
		}
	}
}
