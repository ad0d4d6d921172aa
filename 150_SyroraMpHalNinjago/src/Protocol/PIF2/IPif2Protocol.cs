/*
 * Declares the PIF2 protocol: outgoing and ingoing size limits, batch execution, identification,
 * and one typed call per message kind.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    public interface IPif2Protocol
    {
        int MaxOutgoingSize { get; }
        int MaxIngoingSize  { get; }
        Task<IOperationPif2[]> ExecuteAsync(params IOperationPif2[] operations);
        Task<Dictionary<string, int>> IdentifyAsync();
        /// <summary>
        /// Control takes only a control type and Status takes nothing. The hardware and firmware
        /// calls each take and return their own operation type.
        /// </summary>
        Task<OperationPif2Control> ControlAsync(Pif2ControlType controlType);
        Task<OperationPif2Status> StatusAsync();
        Task<OperationPif2HardwareRead> HardwareReadAsync(OperationPif2HardwareRead operation);
        Task<OperationPif2HardwareWrite> HardwareWriteAsync(OperationPif2HardwareWrite operation);
        Task<OperationPif2FirmwareRead> FirmwareReadAsync(OperationPif2FirmwareRead operation);
        Task<OperationPif2FirmwareWrite> FirmwareWriteAsync(OperationPif2FirmwareWrite operation);
    }
}
