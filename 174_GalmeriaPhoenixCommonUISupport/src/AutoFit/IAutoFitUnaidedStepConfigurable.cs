/*
 * Lets the unaided AutoFit step be marked optional or required.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitUnaidedStepConfigurable
    {
        bool IsStepOptional { get; set; }
    }
}
