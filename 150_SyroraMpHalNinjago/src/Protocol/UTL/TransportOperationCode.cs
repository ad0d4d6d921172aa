/*
 * Byte-sized operation codes for transport messages, with zero reserved as invalid.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal enum TransportOperationCode : byte
{
    Invalid                              = 0x00,

    NegotiateMaximumTransferUnitRequest  = 0x01,
    NegotiateMaximumTransferUnitResponse = 0x02,
}
