/*
 * BLE characteristic write modes; three aliases reuse 0 and 1, and WriteCommandWithResponse is 2,
 * outside the data contract.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    [DataContract]
    public enum WriteToCharacteristicType
    {
        [EnumMember]
        WithResponse,
        [EnumMember]
        WithoutResponse,
        WriteCommandWithResponse = 2,
        NoResponse = WithoutResponse,
        Response = WithResponse,
        WriteWithoutResponse = WithoutResponse,
    }
}
