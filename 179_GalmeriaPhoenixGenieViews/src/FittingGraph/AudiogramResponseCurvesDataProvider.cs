/*
 * Gives its base FrequencyCurvesDataProvider two curve factories, HtlInternalCurvesFactory and
 * UclInternalCurvesFactory, both fed from the clinical data manager and the audiogram graph
 * config. Both Lazy dependencies are resolved only when UiCurvesFactories is first read, and the
 * pair is then kept for the life of the object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
	public class AudiogramResponseCurvesDataProvider : FrequencyCurvesDataProvider
	{
		private readonly Lazy<IClinicalDataManager> clientDataManager;
		private readonly Lazy<IAudiogramGraphConfig> audiogramGraphConfig;
		private Collection<UiCurvesFactory>? uiCurvesFactories;

		public AudiogramResponseCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache, Lazy<IClinicalDataManager> clientDataManager, IResponseManager responseManager, IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration, Lazy<IAudiogramGraphConfig> audiogramGraphConfig, StrictSide side, string fittingSessionId, string locale, Func<string, string>? labelKeyDecorator = null)
			: base(selectedRangeCache, responseManager, supportedResponses, configuration, side, fittingSessionId, locale, labelKeyDecorator)
		{
			this.clientDataManager = clientDataManager;
			this.audiogramGraphConfig = audiogramGraphConfig;
		}

		/// <summary>
		/// The ??= assignment builds the collection on the first read and returns the same instance
		/// afterwards. Later reads therefore never recreate the factories or re-resolve the Lazy
		/// values.
		/// </summary>
		protected override IEnumerable<UiCurvesFactory> UiCurvesFactories => uiCurvesFactories ??= new Collection<UiCurvesFactory>
		{
			new HtlInternalCurvesFactory(clientDataManager.Value, Configuration, audiogramGraphConfig.Value, Side, Locale, FittingSessionId, LabelKeyDecorator),
			new UclInternalCurvesFactory(clientDataManager.Value, Configuration, audiogramGraphConfig.Value, Side, Locale, FittingSessionId, LabelKeyDecorator)
		};
	}
}
