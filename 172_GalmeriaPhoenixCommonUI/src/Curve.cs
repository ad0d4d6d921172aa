/*
 * Holds one plottable series of graph points together with an optional selected subset, a marker
 * set, a label, a tooltip and highlight state. The label comes from a resolver delegate, an
 * explicit string or a resource key resolved for the current locale, and the Label, LabelKey and
 * Locale setters keep these three sources consistent. Selection is a filter of Points by an X
 * range. CreateCopy builds a copy in two steps, CreateInstanceForCopy then CopyPropertiesTo, so
 * subclasses can override either step.
 */
namespace Galmeria.Phoenix.CommonUI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using JetBrains.Annotations;

	/// <summary>
	/// Represents a generic curve for strictly monotonically increasing/decreasing data.
	/// The data is called strictly monotonic by looking at the <see cref="Side"/>.
	/// Presumes that the data has no duplicate coordinates along the strictly increasing/decreasing axis.
	/// </summary>
	public class Curve : PhoenixLanguageAwareBase, IHighlightable
	{
		private Func<Point, string> toolTipResolver;
		private Func<string> labelResolver;
		private string explicitLabel;
		private string explicitLabelKey;
		private string locale;

		public Curve(IEnumerable<GraphPoint> points, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
		{
			// A null sequence yields an empty collection, so Points is never null after
			// construction.
			Points = points != null ? new GraphPointCollection(points) : new GraphPointCollection();
			// Markers starts as the same collection instance as Points, so the two stay in step
			// until the markers constructor or the setter replaces Markers.
			Markers = Points;
			this.toolTipResolver = toolTipResolver;
			this.labelResolver = labelResolver;
			DisplayOnLegend = true;
		}

		/// <summary>
		/// Only this constructor creates SelectedPoints; with the other constructors the
		/// null-conditional calls below leave the selection alone.
		/// </summary>
		public Curve(IEnumerable<GraphPoint> points, [CanBeNull] PhoenixRange selectedRange, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: this(points, toolTipResolver, labelResolver)
		{
			SelectedPoints = new GraphPointCollection();
			UpdateSelectedPoints(selectedRange);
		}

		/// <summary>
		/// Gives the curve a marker collection separate from Points, replacing the shared instance
		/// the chained constructor set.
		/// </summary>
		public Curve(IEnumerable<GraphPoint> points, IEnumerable<GraphPoint> markers, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: this(points, toolTipResolver, labelResolver)
		{
			Markers = markers != null ? new GraphPointCollection(markers) : new GraphPointCollection();
		}

		public string CurveType
		{
			get;
			set;
		}

		public StrictSide Side
		{
			get;
			set;
		}

		public GraphPointCollection Points
		{
			get { return GetBackingValue<GraphPointCollection>(); }
			private set { SetBackingValue(value); }
		}

		[Obsolete("This method is intended to be used by automation tests scripts only.")]
		public double[] AutomationSerializedPointsX => Points.Select(s => s.X).ToArray();

		[Obsolete("This method is intended to be used by automation tests scripts only.")]
		public double[] AutomationSerializedPointsY => Points.Select(s => s.Y).ToArray();

		[Obsolete("This method is intended to be used by automation tests scripts only.")]
		public double[] AutomationSerializedPointsZ => Points.Select(s => s.Y).ToArray();

		public GraphPointCollection SelectedPoints
		{
			get { return GetBackingValue<GraphPointCollection>(); }
			private set { SetBackingValue(value); }
		}

		public GraphPointCollection Markers
		{
			get { return GetBackingValue<GraphPointCollection>(); }
			set { SetBackingValue(value); }
		}

		public double Z
		{
			get { return GetBackingValue<double>(); }
			set { SetBackingValue(value); }
		}

		[LanguageChangeAware]
		public string Label
		{
			get
			{
				// A resolver set by the constructor or by LabelKey takes precedence over the
				// explicit text.
				return labelResolver != null
					? labelResolver.Invoke()
					: explicitLabel;
			}
			set
			{
				if(explicitLabel == value)
				{
					return;
				}

				explicitLabel = value;

				// Setting null clears only the explicit text, so any existing resolver goes on
				// supplying the label.
				if(value != null)
				{
					labelResolver = null;

					if(explicitLabelKey != null)
					{
						explicitLabelKey = null;
						RaisePropertyChanged(nameof(LabelKey), nameof(Label));
					}
				}

				RaisePropertyChanged(nameof(Label), nameof(Label));
			}
		}

		public string LabelKey
		{
			get
			{
				return explicitLabelKey;
			}
			set
			{
				if(explicitLabelKey == value)
				{
					return;
				}

				explicitLabelKey = value;

				// Clearing the key drops the resolver, and setting a key had already cleared the
				// explicit text, so in that case the label becomes null until a new one is set.
				if(value == null)
				{
					labelResolver = null;
				}
				else
				{
					explicitLabel = null;
					labelResolver = value.GetStringResolver(locale);
				}

				RaisePropertyChanged(nameof(LabelKey), nameof(LabelKey));
				RaisePropertyChanged(nameof(Label), nameof(LabelKey));
			}
		}

		public string Locale
		{
			get
			{
				return locale;
			}
			set
			{
				if(locale == value)
				{
					return;
				}

				locale = value;

				// The resolver is rebuilt for the new locale only when the label comes from a key;
				// explicit text and a constructor resolver are left unchanged.
				if(LabelKey != null)
				{
					labelResolver = LabelKey.GetStringResolver(locale);
					RaisePropertyChanged(nameof(Label), nameof(Locale));
				}

				RaisePropertyChanged(nameof(Locale), nameof(Locale));
			}
		}

		[LanguageChangeAware]
		public virtual string Tooltip
		{
			get { return GetBackingValue<string>(); }
			set { SetBackingValue(value); }
		}

		public bool DisplayMarkers
		{
			get { return GetBackingValue<bool>(); }
			set { SetBackingValue(value); }
		}

		public bool DisplayOnLegend
		{
			get { return GetBackingValue<bool>(); }
			set { SetBackingValue(value); }
		}

		/// <summary>
		/// Resets the existing collections in place rather than replacing them, so anything holding
		/// these collection instances sees the new contents.
		/// </summary>
		public virtual void Update(Curve newCurve)
		{
			Points.Reset(newCurve.Points);
			Markers.Reset(newCurve.Markers);
			toolTipResolver = newCurve.toolTipResolver;
			labelResolver = newCurve.labelResolver;
			explicitLabel = newCurve.explicitLabel;
			RaisePropertyChanged(nameof(Label));
			// The selection is copied only when both curves have a SelectedPoints collection.
			if(newCurve.SelectedPoints != null)
			{
				SelectedPoints?.Reset(newCurve.SelectedPoints);
			}
		}

		public virtual void Update([CanBeNull] PhoenixRange selectedRange)
		{
			UpdateSelectedPoints(selectedRange);
		}

		/// <summary>
		/// A tooltip resolver, when set, overrides the fixed Tooltip text and receives the hovered
		/// point.
		/// </summary>
		public virtual string GetToolTip(Point point)
		{
			return toolTipResolver == null
				? Tooltip
				: toolTipResolver.Invoke(point);
		}

		/// <summary>
		/// Template method: subclasses override CreateInstanceForCopy to return their own type and
		/// CopyPropertiesTo to add their own state.
		/// </summary>
		public Curve CreateCopy()
		{
			Curve curveCopy = CreateInstanceForCopy();
			CopyPropertiesTo(curveCopy);
			return curveCopy;
		}

		public void Cleanup(IUiSynchronizationContext synchronizationContext)
		{
			UnsubscribeApplicationLanguageChangedEvent(synchronizationContext);
		}

		/// <summary>
		/// Passing null for points gives the new instance empty collections, which CopyPropertiesTo
		/// then replaces.
		/// </summary>
		protected virtual Curve CreateInstanceForCopy()
		{
			return new Curve(null, null, null);
		}

		protected virtual void CopyPropertiesTo(Curve curve)
		{
			curve.toolTipResolver = toolTipResolver;
			curve.labelResolver = labelResolver;
			curve.explicitLabel = explicitLabel;
			curve.explicitLabelKey = explicitLabelKey;
			curve.CurveType = CurveType;
			curve.Side = Side;
			// Each collection is copied into a new GraphPointCollection, so the copy's Points,
			// selection and markers can change without affecting the source; Markers becomes
			// separate from Points even if the source shared them.
			curve.Points = Points != null ? new GraphPointCollection(Points) : null;
			curve.SelectedPoints = SelectedPoints != null ? new GraphPointCollection(SelectedPoints) : null;
			curve.Markers = Markers != null ? new GraphPointCollection(Markers) : null;
			curve.Z = Z;
			curve.locale = locale;
			curve.Tooltip = Tooltip;
			curve.DisplayMarkers = DisplayMarkers;
			curve.DisplayOnLegend = DisplayOnLegend;
			curve.IsHighlightingEnabled = IsHighlightingEnabled;
			curve.IsHighlighted = IsHighlighted;
			curve.IsDimmed = IsDimmed;
		}

		/// <inheritdoc cref="IHighlightable"/>
		public bool IsHighlightingEnabled
		{
			get { return GetBackingValue<bool>(); }
			set { SetBackingValue(value); }
		}

		/// <inheritdoc cref="IHighlightable"/>
		public bool IsHighlighted
		{
			get { return GetBackingValue<bool>(); }
			set
			{
				// HighlightedChanged is raised on every set, even when the value does not change.
				SetBackingValue(value);
				OnHighlightedChanged(new EventArgs<bool>(value));
			}
		}

		/// <inheritdoc cref="IHighlightable"/>
		public virtual bool IsDimmed
		{
			get { return GetBackingValue<bool>(); }
			set { SetBackingValue(value); }
		}

		/// <inheritdoc cref="IHighlightable"/>
		public event EventHandler<EventArgs<bool>> HighlightedChanged;

		protected virtual void OnHighlightedChanged(EventArgs<bool> e)
		{
			HighlightedChanged?.Invoke(this, e);
		}

		private void UpdateSelectedPoints([CanBeNull] PhoenixRange selectedRange)
		{
			// With no range or no points, the selection is emptied rather than left stale.
			if(selectedRange == null || Points.IsNullOrEmpty())
			{
				SelectedPoints?.Clear();
				return;
			}

			// Both bounds are inclusive on X: with From 100 and To 200, points at X 50, 100, 150
			// and 250 leave 100 and 150 selected.
			SelectedPoints?.Reset(Points.Where(c => c.X >= selectedRange.From && c.X <= selectedRange.To));
		}
	}
}
