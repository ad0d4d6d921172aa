/*
 * Extends the aided step configuration with a settable flag for a separate apply-manual option.
 */
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitFinishStepConfigurable : IAutoFitAidedStepConfigurable
    {
        bool HasSeparateApplyManualOption { get; set;  }
    }
}
