/*
 * Holds a curve's identifier and its points, copied by the constructor into a PointCollection that
 * templates can bind to; neither can be reassigned afterwards.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace Galmeria.Phoenix.CommonUI
{
    public class GraphPreviewCurve : IIdProvider
    {
#region Construction

        public GraphPreviewCurve(string id, IEnumerable<Point> points)
        {
            Id = id;
            Points = new PointCollection(points);
        }

#endregion

#region IIdProvider

        public string Id { get; }

#endregion

#region Properties

        public PointCollection Points { get; }

#endregion
    }
}
