/*
 * Turns the session audiogram of one ear into graph curves, and the only type it can produce is
 * Bc, when ShowBcAudiogramCurve is set. The AudiogramTypes sequence drives every path. GetCurves
 * rebuilds curves from the audiogram provider on each call. GetCurves(ids) and UpdateCurves first
 * match the requested ids against the type names captured in the constructor, then reuse
 * GetCurves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
	public class AudiogramCurvesDataProvider : ICurveDataProvider
	{
		private readonly IAudiogramDataProvider provider;
		private readonly GraphConfiguration configuration;
		private readonly Lazy<IAudiogramGraphConfig> audiogramGraphConfig;
		/// <summary>
		/// Type names captured once at construction, either only "Bc" or empty. Used to decide
		/// whether a requested id concerns this provider.
		/// </summary>
		private readonly List<string> audiogramTypeNames;
		private readonly StrictSide side;
		private readonly Func<string, string> labelKeyDecorator;

		public AudiogramCurvesDataProvider(StrictSide side, GraphConfiguration configuration,
			Lazy<IAudiogramGraphConfig> audiogramGraphConfig,
			AudiogramDataProvider.Factory audiogramDataProviderFactory,
			Func<string, string>? labelKeyDecorator = null)
		{
			this.side = side;
			this.configuration = configuration;
			provider = audiogramDataProviderFactory();
			this.audiogramGraphConfig = audiogramGraphConfig;
			audiogramTypeNames = AudiogramTypes.Select(audiogramType => audiogramType.ToString()).ToList();
			this.labelKeyDecorator = labelKeyDecorator ?? new LabelKeyDecorator().Decorate;
		}

		/// <summary>
		/// Re-evaluated on every enumeration, unlike audiogramTypeNames. With the flag off it
		/// yields nothing, so this provider then returns no curves at all.
		/// </summary>
		private IEnumerable<AudiogramType> AudiogramTypes
		{
			get
			{
				if (configuration.AudiologicalViewConfiguration.ShowBcAudiogramCurve)
				{
					yield return AudiogramType.Bc;
				}
			}
		}

		public IEnumerable<Curve> GetCurves()
		{
			var audiogramCurves = new Collection<Curve>();
			var audiograms = provider.GetSessionAudiogram().Audiograms[side];
			// Read once per call and used for the tool tip, while IsCurveExcluded queries the
			// provider again for each curve.
			var isBCAudiogramUsed = provider.IsBCAudiogramUsed();

			AudiogramTypes.ForEach(type =>
			{
				Audiogram audiogram = audiograms[type];
				// An empty audiogram produces no curve, so callers can receive fewer curves than
				// enabled types.
				if (audiogram.Any())
				{
					List<GraphPoint> curvePoints = new List<GraphPoint>();
					foreach (var item in audiogram)
					{
						var point = new GraphPoint(item.Frequency, item.Value);
						// A point gets a marker name only when the measurement carries a tag;
						// otherwise it keeps whatever the GraphPoint constructor set.
						if (item.MeasurementPointTag != null)
						{
							point.MarkerName = item.MeasurementPointTag;
						}
						curvePoints.Add(point);
					}
					var curveType = type.ToString();
					var toolTip = ToolTipResolver.ResolveAudiogramToolTip(curveType, isBCAudiogramUsed);
					// A Bc curve is still built when the BC audiogram is not in use, but it is
					// flagged as excluded. The lazy graph config is resolved here on first use to
					// decide whether points show markers.
					audiogramCurves.Add(new AudiogramCurve(curvePoints, toolTip)
					{
						CurveType = curveType,
						Side = side,
						LabelKey = labelKeyDecorator("String.Common.AudiogramType." + curveType),
						DisplayMarkers = audiogramGraphConfig.Value.DisplayAudiogramPoints(type),
						IsExcluded = IsCurveExcluded(type)
					});
				}
			});

			return audiogramCurves;
		}

		public IEnumerable<Curve> GetCurves(string[] curveIds)
		{
			// Returns nothing unless at least one id names an enabled type. For example, ids "Bc"
			// and "UCL" with Bc enabled rebuild all curves and keep only the Bc one.
			if (curveIds.Intersect(audiogramTypeNames).Any())
			{
				return GetCurves().Where(curve => curveIds.Contains(curve.CurveType));
			}
			return Enumerable.Empty<Curve>();
		}

		public CurvesUpdateResult UpdateCurves(string[] updatedCurves, Curve[] curves)
		{
			if (updatedCurves.Intersect(audiogramTypeNames).Any())
			{
				foreach (var newCurve in GetCurves())
				{
					// Existing curves of the same type are updated in place. A rebuilt curve with
					// no match is dropped, and SingleOrDefault throws if two existing curves share
					// its type.
					curves.SingleOrDefault(curve => curve.CurveType == newCurve.CurveType)?.Update(newCurve);
				}
			}
			return new CurvesUpdateResult();
		}

		public void UpdateSelectedRange(Curve[] curvesToUpdate)
		{
		}

		/// <summary>
		/// Projects an audiogram to points without marker names, unlike the loop in GetCurves.
		/// </summary>
		protected static IEnumerable<GraphPoint> GetCurvePoints(Audiogram curve)
		{
			return curve.Select(p => new GraphPoint(p.Frequency, p.Value));
		}

		private bool IsCurveExcluded(AudiogramType curveType)
		{
			return curveType == AudiogramType.Bc && !provider.IsBCAudiogramUsed();
		}
	}
}
