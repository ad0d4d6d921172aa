namespace Galmeria.Phoenix.CommonUI
{
	using System.Windows;
	using OxyPlot;
	using OxyPlot.Wpf;

	/// <summary>
	/// Drawing of a marker series' markers through the render context: a <see cref="MarkerPresenter"/> styled
	/// with the marker style, placed at the marker's screen point.
	/// </summary>
	public static class MarkerRenderContextExtensions
	{
		/// <summary>Draws the marker of a point (the point is the presenter's content) and returns its presenter.</summary>
		public static MarkerPresenter DrawMarker(this IRenderContext rc, Style markerStyle, GraphPoint point, ScreenPoint screenPoint, MarkerSeries series)
		{
			var presenter = new MarkerPresenter { Content = point, Series = series };
			if (markerStyle != null)
			{
				presenter.Style = markerStyle;
			}

			rc.DrawContent(presenter, null, screenPoint.X, screenPoint.Y, double.NaN, double.NaN);
			return presenter;
		}

		/// <summary>Draws a custom marker drawing (its hotspot on the screen point) and returns its presenter.</summary>
		public static MarkerPresenter DrawMarker(this IRenderContext rc, Style markerStyle, MarkerDrawing markerDrawing, ScreenPoint screenPoint, MarkerSeries series)
		{
			var presenter = new MarkerPresenter { Content = markerDrawing.Marker, Series = series };
			MarkerPresenter.SetHotspot(presenter, markerDrawing.HotSpot);
			if (markerStyle != null)
			{
				presenter.Style = markerStyle;
			}

			rc.DrawContent(presenter, null, screenPoint.X, screenPoint.Y, double.NaN, double.NaN);
			return presenter;
		}
	}
}
