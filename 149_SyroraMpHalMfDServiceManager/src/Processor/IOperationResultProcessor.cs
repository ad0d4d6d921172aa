/*
 * Called by ActivatedState with a package's operations and the commands the chip returned.
 */
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.MfDServiceManager.Processor
{
    internal interface IOperationResultProcessor
    {
        void ProcessOperationResult(IMfDServiceOperation[] operations, HIChipCommand[] commands);
    }
}
