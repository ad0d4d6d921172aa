/*
 * Registers graphs for enlarged display, either for one ear side or independent of instruments
 * with a scale factor.
 */
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;

namespace Galmeria.Phoenix.GenieViews.EnlargedGraph
{
    public interface IEnlargedGraph
    {
        void Register(StrictSide side, GraphName graphName);

        void RegisterInstrumentIndependent(GraphName graphName, double enlargeScaleFactor);
    }
}
