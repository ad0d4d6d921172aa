/*
 * Declares the BLE protocol: two message types, async execution of one or several operations,
 * firmware read and write, and identification as a name-to-integer map.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.BLE
{
    public enum BleMessageType
    {
        FirmwareRead = 0x00,
        FirmwareWrite = 0x01
    }
    public interface IBleProtocol
    {
        Task<IOperationBle> ExecuteAsync(IOperationBle operation);
        /// <summary>
        /// When called with one operation, C# picks the single-operation overload over this params
        /// form.
        /// </summary>
        Task<IOperationBle[]> ExecuteAsync(params IOperationBle[] operations);
        Task<OperationBleFirmwareRead> FirmwareReadAsync(OperationBleFirmwareRead operation);
        Task<OperationBleFirmwareWrite> FirmwareWriteAsync(OperationBleFirmwareWrite operation);
        Task<Dictionary<string, int>> IdentifyAsync();
    }
}
