/*
 * Extends the internal command contract with a boolean result check.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    public interface IHICheckStatusCommand : IInternalHICommand
    {
        bool VerifyResult();
    }
}
