/*
 * A typed UICollection of GraphPoint, used by Curve for its points, selection and markers.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
namespace Galmeria.Phoenix.CommonUI
{
	public class GraphPointCollection : UICollection<GraphPoint>
	{
		public GraphPointCollection()
			: base()
		{
		}

		public GraphPointCollection(IEnumerable<GraphPoint> source)
			: base(source)
		{
		}
	}
}
