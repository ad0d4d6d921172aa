namespace Galmeria.Phoenix.CommonUI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// An <see cref="AreaCurve"/> type which is working as a parent for <see cref="AreaCurve"/>s and if the parent is dimmed it will dim all its children as well.
    /// </summary>
    public class ParentAreaCurve<T> : AreaCurve<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParentAreaCurve"/> class.
        /// </summary>
        /// <param name="points1">
        /// The first dataset to draw the area between.
        /// </param>
        /// <param name="points2">
        /// The second dataset to draw the area between.
        /// </param>
        /// <param name="toolTipResolver">
        /// The tool tip resolver.
        /// </param>
        /// <param name="labelResolver">
        /// The label resolver.
        /// </param>
        public ParentAreaCurve(IEnumerable<GraphPoint> points1, IEnumerable<GraphPoint> points2, Func<System.Windows.Point, string>? toolTipResolver = null, Func<string>? labelResolver = null)
            : base(points1, points2, toolTipResolver, labelResolver)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParentAreaCurve"/> class.
        /// </summary>
        /// <param name="points1">
        /// The first dataset to draw the area between.
        /// </param>
        /// <param name="points2">
        /// The second dataset to draw the area between.
        /// </param>
        /// <param name="selectedRange">
        /// The selected range.
        /// </param>
        /// <param name="toolTipResolver">
        /// The tool tip resolver.
        /// </param>
        /// <param name="labelResolver">
        /// The label resolver.
        /// </param>
        public ParentAreaCurve(IEnumerable<GraphPoint> points1, IEnumerable<GraphPoint> points2, PhoenixRange selectedRange, Func<System.Windows.Point, string>? toolTipResolver = null, Func<string>? labelResolver = null)
            : base(points1, points2, selectedRange, toolTipResolver, labelResolver)
        {
        }

        /// <summary>
        /// the limitation this will create strait bar
        /// Initializes a new instance of the <see cref="ParentAreaCurve"/> class.
        /// </summary>
        /// <param name="points1">
        /// The first dataset to draw the area between.
        /// </param>
        /// <param name="limitationY">
        /// The limitation in Y
        /// </param>
        /// <param name="toolTipResolver">
        /// The tool tip resolver.
        /// </param>
        /// <param name="labelResolver">
        /// The label resolver.
        /// </param>
        public ParentAreaCurve(IEnumerable<GraphPoint> points1, double limitationY, Func<System.Windows.Point, string>? toolTipResolver = null, Func<string>? labelResolver = null)
            : base(points1, limitationY, toolTipResolver, labelResolver)
        {
        }

        /// <summary>
        /// the limitation this will create strait bar
        /// Initializes a new instance of the <see cref="ParentAreaCurve"/> class.
        /// </summary>
        /// <param name="points1">
        /// The first dataset to draw the area between.
        /// </param>
        /// <param name="limitationY">
        /// The limitation in Y
        /// </param>
        /// <param name="selectedRange">
        /// The selected range.
        /// </param>
        /// <param name="toolTipResolver">
        /// The tool tip resolver.
        /// </param>
        /// <param name="labelResolver">
        /// The label resolver.
        /// </param>
        public ParentAreaCurve(IEnumerable<GraphPoint> points1, double limitationY, PhoenixRange selectedRange, Func<System.Windows.Point, string>? toolTipResolver = null, Func<string>? labelResolver = null)
            : base(points1, limitationY, selectedRange, toolTipResolver, labelResolver)
        {
        }

        /// <summary>
        /// Gets all child series for this parent series
        /// </summary>
        public List<AreaCurve> ChildCurves { get; } = new List<AreaCurve>();

        /// <summary>
        /// Gets or sets a value indicating whether this curve is dimmed or not.
        /// </summary>
        public override bool IsDimmed
        {
            // Reading goes to the base value, so the setter's comparison uses the state before the
            // change.
            get => base.IsDimmed;
            set
            {
                // Children are pushed only when the value changes, so a child that was dimmed or
                // undimmed separately keeps its own state until the parent actually toggles.
                if (value != this.IsDimmed)
                {
                    foreach (AreaCurve childCurve in this.ChildCurves)
                    {
                        childCurve.IsDimmed = value;
                    }
                }
                // The base value is set after the children, and on every call, so the base setter
                // runs even when the value is unchanged.
                base.IsDimmed = value;
            }
        }

        #region ToXmlSerialization

        protected override Curve CreateInstanceForCopy()
        {
            // This creates an empty shell that CopyPropertiesTo then fills in; the null arguments
            // are never used as data.
            return new ParentAreaCurve<T>(null!, null!, null!, null!);
        }

        protected override void CopyPropertiesTo(Curve curve)
        {
            // The copy receives the same child instances rather than clones, so dimming the copy
            // also dims the original's children.
            base.CopyPropertiesTo(curve);
            ((ParentAreaCurve<T>)curve).ChildCurves.AddRange(this.ChildCurves);
        }
        #endregion ToXmlSerialization
    }
}
