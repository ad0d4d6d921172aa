/*
 * Declares the SWD protocol: size limits, identification, and one call that sends UTL request
 * bytes and reads back the given length.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Protocol.SWD
{
    public interface ISwdProtocol
    {
        int MaxOutgoingSize { get; }
        int MaxIngoingSize { get; }

        Task<Dictionary<string, int>> IdentifyAsync();

        Task<ByteBuffer> WriteReadAsync(Byte[] utlRequest, int readLength);
    }
}
