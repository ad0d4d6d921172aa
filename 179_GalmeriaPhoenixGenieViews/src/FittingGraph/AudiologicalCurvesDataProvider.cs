/*
 * Gives its base FrequencyCurvesDataProvider the curve factories for the audiological view, chosen
 * from the graph configuration. It adds a tinnitus factory when ShowTinnitus is set, plus input,
 * output, MCL and MCR factories for the matching entries in AudiologicalCurves. The list is built
 * on the first read of UiCurvesFactories and then cached, so the configuration is consulted only
 * once per instance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
	public class AudiologicalCurvesDataProvider : FrequencyCurvesDataProvider
	{
		private readonly ITinnitusSupport tinnitusSupport;
		private Collection<UiCurvesFactory>? uiCurvesFactories;

		public AudiologicalCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache, ITinnitusSupport tinnitusSupport, IResponseManager responseManager, IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration, StrictSide side, string fittingSessionId, string locale)
			: base(selectedRangeCache, responseManager, supportedResponses, configuration, side, fittingSessionId, locale)
		{
			this.tinnitusSupport = tinnitusSupport;
		}

		protected override IEnumerable<UiCurvesFactory> UiCurvesFactories
		{
			get
			{
				// Once built, the collection is reused even if it ended up empty. For example,
				// ShowTinnitus false with AudiologicalCurves holding Output and MCL yields exactly
				// two factories, output then MCL.
				if (uiCurvesFactories == null)
				{
					uiCurvesFactories = new Collection<UiCurvesFactory>();
					if (Configuration.ShowTinnitus)
					{
						uiCurvesFactories.Add(new TinnitusCurveFactory(tinnitusSupport, Configuration, FittingSessionId, Locale));
					}
					// A null AudiologicalCurves adds none of the four level factories. Duplicate
					// entries still add each factory at most once, since each check is a separate
					// Any.
					if ((Configuration.AudiologicalCurves != null) && Configuration.AudiologicalCurves.Any(curve => curve == AudiologicalCurve.Input))
					{
						uiCurvesFactories.Add(new InputCurvesFactory(Configuration, Locale));
					}
					if ((Configuration.AudiologicalCurves != null) && Configuration.AudiologicalCurves.Any(curve => curve == AudiologicalCurve.Output))
					{
						uiCurvesFactories.Add(new OutputCurvesFactory(Configuration, Locale));
					}
					if ((Configuration.AudiologicalCurves != null) && Configuration.AudiologicalCurves.Any(curve => curve == AudiologicalCurve.MCL))
					{
						uiCurvesFactories.Add(new MclCurvesFactory(Configuration, Locale));
					}
					if ((Configuration.AudiologicalCurves != null) && Configuration.AudiologicalCurves.Any(curve => curve == AudiologicalCurve.MCR))
					{
						uiCurvesFactories.Add(new McrCurvesFactory(Configuration, Locale));
					}
				}
				return uiCurvesFactories;
			}
		}
	}
}
