/*
 * Maps an AutoFit step to an integer step number; the interface is marked ZENTATRAObsolete.
 */
using Galmeria.Phoenix.CommonUI.Support.AutoFit;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    [ZENTATRAObsolete]
    public interface IAutoFitStepNumberResolver
    {
        int GetStepNumber(AutoFitStep autoFitStep);
    }
}
