/*
 * Forward-only reader over a byte region: each pull returns the front bytes and drops them from
 * the buffer.
 */
using System;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public sealed class ByteBuffer(Memory<byte> buf)
{
    private Memory<byte> _buf = buf;
    
    public int Length => _buf.Length;

    /// <summary>
    /// Reads the first `bytes` bytes little-endian, so [0x34, 0x12] gives 0x1234, then advances
    /// past them.
    /// </summary>
    public int PullInt(int bytes)
    {
        var res = 0;

        for (var i = 0; i < bytes; i++)
        {
            res |= _buf.Span[i] << (8 * i);
        }
        
        _buf = _buf.Slice(bytes, _buf.Length - bytes);
        
        return res;
    }
    
    public Memory<byte> PullMem(int length)
    {
        var buf = _buf.Slice(0, length);
        _buf = _buf.Slice(length, _buf.Length - length);
        return buf;
    }
}
