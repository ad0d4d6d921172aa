/*
 * Internal contract that supplies an array of operations.
 */
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal interface IOperationScheduler
    {
        IOperation[] GetOperations();
    }
}
