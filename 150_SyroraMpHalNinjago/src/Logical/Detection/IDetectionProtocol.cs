/*
 * Declares async detection calls: fetch detect information for an integer argument, run a HI
 * command, and read the service version.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Logical.Detection
{
    internal interface IDetectionProtocol
    {
        Task<DetectInformation> GetDetectInfoAsync(int detectInfo);
        Task<IHICommand> ExecuteDetectHICommandAsync(IHICommand command);
        Task<Version> GetDetectInfoServiceVersion();
    }
}
