/*
 * Declares text streams keyed by a byte Id that are counted, described and enabled, then written
 * and read in sized chunks. Written and Read report how many bytes were moved.
 */
using System;

namespace Galmeria.Cosmos
{

    public interface IDeveloperTextStream
    {
        bool TextStreamCount(out byte Count);
        bool TextStreamInfo(byte Id, out byte State, out char[] Descriptor);
        bool TextStreamEnable(byte Id, byte Enable, out byte Status);
        bool TextStreamWrite(byte Id, byte[] Data, UInt16 Size, out UInt16 Written, out byte Status);
        bool TextStreamRead(byte Id, UInt16 Size, out byte[] Data, out UInt16 Read, out byte Status);
    }
}
