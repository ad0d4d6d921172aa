using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OxyPlot.Series;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Audiogram Curve.
    /// </summary>
    /// <remarks>
    /// The Design of the Audiogram Curve is to behave as a normal line curve, 
    /// so we just have to override any behaviours required differently.
    /// </remarks>
    public class AudiogramCurve : Curve, IExcludable
    {
        /// <summary>
        /// Held separately from the base tooltip so it can also receive the marker name of the
        /// matched point. It is carried over to copies in CopyPropertiesTo.
        /// </summary>
        private Func<Point, string, string> toolTipWithTagResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiogramCurve"/> class.
        /// </summary>
        /// <param name="points">
        /// The points.
        /// </param>
        /// <param name="toolTipWithTagResolver">
        /// The tool Tip With Tag Resolver.
        /// </param>
        /// <param name="labelResolver">
        /// The label Resolver.
        /// </param>
        public AudiogramCurve(IEnumerable<GraphPoint> points, Func<Point, string, string> toolTipWithTagResolver, Func<string> labelResolver = null)
            : base(points, null, labelResolver)
        {
            this.toolTipWithTagResolver = toolTipWithTagResolver;
        }

        /// <summary>
        /// gets tooltip based on provided point and tag.
        /// </summary>
        /// <param name="point">
        /// Contains value to be shown in tooltip.
        /// </param>
        /// <returns>
        /// string with one or more line break separated tooltips.
        /// </returns>
        public override string GetToolTip(Point point)
        {
            // Without a tag resolver, the tooltip comes from the base curve's behaviour.
            if (this.toolTipWithTagResolver != null)
            {
                // This is an exact floating-point match on both coordinates. When no point
                // matches, the resolver gets a null tag instead of failing.
                GraphPoint actualGraphPoint = this.Points.FirstOrDefault(p => p.X == point.X && p.Y == point.Y);
                return this.toolTipWithTagResolver(point, actualGraphPoint?.MarkerName);
            }

            return base.GetToolTip(point);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this Curve is excluded.
        /// </summary>
        public virtual bool IsExcluded
        {
            // The value is kept in the base curve's backing store, so it takes part in whatever
            // change handling that store provides.
            get { return this.GetBackingValue<bool>(); }

            set { this.SetBackingValue(value); }
        }

        /// <inheritdoc/>
        protected override Curve CreateInstanceForCopy()
        {
            // Both arguments are null because the copy gets its points and resolver later, through
            // the copy step, not through this constructor.
            return new AudiogramCurve(null, null);
        }

        /// <inheritdoc/>
        protected override void CopyPropertiesTo(Curve curve)
        {
            // Base properties are copied first. The cast below relies on CreateInstanceForCopy
            // returning an AudiogramCurve.
            base.CopyPropertiesTo(curve);

            var curveAsAudiograpmCurve = (AudiogramCurve)curve;
            curveAsAudiograpmCurve.toolTipWithTagResolver = this.toolTipWithTagResolver;
            curveAsAudiograpmCurve.IsExcluded = this.IsExcluded;
        }
    }
}
