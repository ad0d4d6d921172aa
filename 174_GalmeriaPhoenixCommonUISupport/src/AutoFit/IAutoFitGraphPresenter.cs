/*
 * Holds the settable graph names shown for the left and the right side.
 */
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitGraphPresenter
    {
        GraphName LeftGraphName { get; set; }

        GraphName RightGraphName { get; set; }
    }
}
