/*
 * Adds a settable graph selector name and a flag for SII table support to the left and right graph
 * names.
 */
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitAidedStepConfigurable : IAutoFitGraphPresenter
    {
        GraphSelectorName GraphSelectorName { get; set; }

        bool SupportsSiiTable { get; set;  }
    }
}
