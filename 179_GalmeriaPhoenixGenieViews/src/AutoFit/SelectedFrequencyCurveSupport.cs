/*
 * Publishes events that control the highlighted selected-frequency-range curve for each side in
 * the current selection, tagging each event with the current fitting session id. One method sends
 * empty highlighted-curve data for every side and then requests a single grid selection refresh.
 * The other method toggles the curve's visibility per side. The class keeps no state of its own,
 * so the session and sides are read anew on each call.
 */
using System;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
	[Export(typeof (ISelectedFrequencyCurveSupport), IsSingleton = true)]
	public class SelectedFrequencyCurveSupport : PhoenixLanguageAwareBase, ISelectedFrequencyCurveSupport
	{
		private readonly Lazy<ISelectionSupport> selectionSupport;
		private readonly Lazy<IFittingSupport> fittingSupport;

		[ImportingConstructor]
		public SelectedFrequencyCurveSupport (
			Lazy<ISelectionSupport> selectionSupport,
			Lazy<IFittingSupport> fittingSupport,
			Lazy<IEventAggregator> eventAggregator) : base (eventAggregator)
		{
			this.selectionSupport = selectionSupport;
			this.fittingSupport = fittingSupport;

		}

		public void RevertFrequencyRangeCurve ()
		{
			foreach (var strictSide in selectionSupport.Value.AvailableSides)
			{
				// A FrequencyRangeData built from null is sent as the data for each side. With no
				// available sides, only the grid refresh event is published.
				this.PublishEvent (new HighlightedGraphCurveDataChangedEvent
				{
					FittingSessionId = fittingSupport.Value.SessionId,
					Side = strictSide,
					Data = new FrequencyRangeData (null)
				});
			}

			this.PublishEvent (new GridSelectionRefreshSuggestedEvent ());

		}

		public void ShowSelectedFrequencyRangeCurve (bool isShown)
		{
			foreach (var strictSide in selectionSupport.Value.AvailableSides)
			{
				this.PublishEvent (new ToggleHighlightedCurveEvent ()
				{
					FittingSessionId = fittingSupport.Value.SessionId,
					CurveType = UiCurveType.SelectedFrequencyRangeFitting,
					Side = strictSide,
					ShowCurve = isShown
				});
			}
		}

	}
}
