using System;
using System.Collections.Generic;

namespace Galmeria.Cosmos
{
  /// <summary>
  /// The ByteStream class implements an algorithm to take a byte stream and 
  /// cast it to the common C# primitive types defined in the first level 
  /// of abstraction in the Mono architecture.
  /// 
  /// To use this class, create an instance and either fill its buffer one 
  /// byte at a time, or provide a byte[] to the constructor.  
  /// 
  /// Note that when the byte stream is created, it is empty.  Attempts to 
  /// read a value when the stream is empty will result in an exception.  
  /// </summary>
  public class ByteStream
  {
    /// <summary>
    /// Values are stored in arrival order, least significant byte first; every Put writes and every
    /// Get reads in that order.
    /// </summary>
    private Queue<byte> buffer; // assume little-endian format for input

    /// <summary>
    /// Gets or sets the byte[] of the entire buffer.  Note that Buffer's get method
    /// may be heavy, as buffer must be traversed and converted to an array - avoid
    /// using Buffer inside tight loops, or caching the result in a local variable.
    /// </summary>
    public byte[] Buffer
    {
      get
      {
        return buffer.ToArray();
      }
      // Replaces the whole content; bytes already queued are dropped before the new ones are
      // enqueued.
      set
      {
        buffer.Clear();
        foreach (byte datum in value)
          buffer.Enqueue(datum);
      }
    }

    public ByteStream()
    {
      buffer = new Queue<byte>();
    }

    /// <summary>
    /// Copies every byte of input in order; a null input throws before anything is queued.
    /// </summary>
    public ByteStream(byte[] input)
      : this()
    {
      Put(input, input.Length);
    }

    public void Put(byte x)
    {
      buffer.Enqueue(x);
    }

    public void Get(out byte x)
    {
      x = buffer.Dequeue();
    }

    /// <summary>
    /// GetByte is a special case that cannot (due to signature) provide an out
    /// parameter, but will provide a result that can be cast from byte.  Please
    /// use it carefully as errors can arise depending on the result.
    /// 
    /// This function is better used if called in this context:
    ///   stream.GetByte((byte));
    /// </summary>
    public byte GetByte()
    {
      return buffer.Dequeue();
    }

    public byte[] GetByte(int length)
    {
      byte[] typedStream;
      Get(out typedStream, length);
      return typedStream;
    }

    /// <summary>
    /// Always returns an array of exactly length elements. Only as many whole values as are queued
    /// are read, and the rest are zero, so a short stream gives a zero-padded result instead of an
    /// exception.
    /// </summary>
    public void Get(out byte[] x, int length)
    {
      int typedLength = (buffer.Count / 1) < length ? (buffer.Count / 1) : length;

      x = new byte[length];
      for (int i = 0; i < typedLength; i++)
      {
        Get(out x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        x[i] = 0;
      }
    }

    /// <summary>
    /// Writes exactly length values: extra input is ignored and missing entries are written as
    /// zeros, so a fixed-size field keeps its width.
    /// </summary>
    public void Put(byte[] x, int length)
    {
      int typedLength = (x.Length < length) ? x.Length : length;

      for (int i = 0; i < typedLength; i++)
      {
        Put(x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        Put((byte)0);
      }
    }

    public void Put(sbyte x)
    {
      buffer.Enqueue((byte)x);
    }

    public void Get(out sbyte x)
    {
      x = (sbyte)buffer.Dequeue();
    }

    /// <summary>
    /// GetSByte is a special case that cannot (due to signature) provide an out
    /// parameter, but will provide a result that can be cast from sbyte.  Please
    /// use it carefully as errors can arise depending on the result.
    /// 
    /// This function is better used if called in this context:
    ///   stream.GetSByte((sbyte));
    /// </summary>
    public sbyte GetSByte()
    {
      return (sbyte)buffer.Dequeue();
    }

    public sbyte[] GetSByte(int length)
    {
      sbyte[] typedStream;
      Get(out typedStream, length);
      return typedStream;
    }

    public void Get(out sbyte[] x, int length)
    {
      int typedLength = (buffer.Count / 1) < length ? (buffer.Count / 1) : length;

      x = new sbyte[length];
      for (int i = 0; i < typedLength; i++)
      {
        Get(out x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        x[i] = 0;
      }
    }

    public void Put(sbyte[] x, int length)
    {
      int typedLength = (x.Length < length) ? x.Length : length;

      for (int i = 0; i < typedLength; i++)
      {
        Put(x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        Put((sbyte)0);
      }
    }

    /// <summary>
    /// Two bytes, low byte first. For example 0x1234 is written as 34 12.
    /// </summary>
    public void Put(short x)
    {
      buffer.Enqueue((byte)(x & 0xFF));
      buffer.Enqueue((byte)(x >> 8));
    }

    public void Get(out short x)
    {
      x = buffer.Dequeue();
      // The high byte is shifted and added after the low byte, so 34 12 reads back as 0x1234. A
      // high byte of 0x80 or above wraps the short to a negative value, which matches what Put
      // writes.
      x += (short)((buffer.Dequeue()) << 8);
    }

    public short GetShort()
    {
      short typedStream;
      Get(out typedStream);
      return typedStream;
    }

    public short[] GetShort(int length)
    {
      short[] typedStream;
      Get(out typedStream, length);
      return typedStream;
    }

    public void Get(out short[] x, int length)
    {
      // Counts whole two-byte values only; an odd trailing byte is left in the queue.
      int typedLength = (buffer.Count / 2) < length ? (buffer.Count / 2) : length;

      x = new short[length];
      for (int i = 0; i < typedLength; i++)
      {
        Get(out x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        x[i] = 0;
      }
    }

    public void Put(short[] x, int length)
    {
      int typedLength = (x.Length < length) ? x.Length : length;

      for (int i = 0; i < typedLength; i++)
      {
        Put(x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        Put((short)0);
      }
    }

    /// <summary>
    /// Four bytes, low byte first. For example 0x01020304 is written as 04 03 02 01.
    /// </summary>
    public void Put(int x)
    {
      buffer.Enqueue((byte)(x));
      buffer.Enqueue((byte)(x >> 8));
      buffer.Enqueue((byte)(x >> 16));
      buffer.Enqueue((byte)(x >> 24));
    }

    public void Get(out int x)
    {
      x = buffer.Dequeue();      
      x += buffer.Dequeue() << 8;      
      x += buffer.Dequeue() << 16;      
      // A top byte of 0x80 or above carries into the sign bit, so negative values read back the
      // same as they were written.
      x += buffer.Dequeue() << 24;      
    }

    public int GetInt()
    {
      int typedStream;
      Get(out typedStream);
      return typedStream;
    }

    public int[] GetInt(int length)
    {
      int[] typedStream;
      Get(out typedStream, length);
      return typedStream;
    }

    public void Get(out int[] x, int length)
    {
      // Only whole four-byte values are read; up to three trailing bytes stay queued.
      int typedLength = (buffer.Count / 4) < length ? (buffer.Count / 4) : length;

      x = new int[length];
      for (int i = 0; i < typedLength; i++)
      {
        Get(out x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        x[i] = 0;
      }
    }

    public void Put(int[] x, int length)
    {
      int typedLength = (x.Length < length) ? x.Length : length;

      for (int i = 0; i < typedLength; i++)
      {
        Put(x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        Put(0);
      }
    }

    public void Put(long x)
    {
      buffer.Enqueue((byte)(x));
      buffer.Enqueue((byte)(x >> 8));
      buffer.Enqueue((byte)(x >> 16));
      buffer.Enqueue((byte)(x >> 24));
      buffer.Enqueue((byte)(x >> 32));
      buffer.Enqueue((byte)(x >> 40));
      buffer.Enqueue((byte)(x >> 48));
      buffer.Enqueue((byte)(x >> 56));
    }

    /// <summary>
    /// The first three bytes are shifted as int and only then widened. For the first two bytes this
    /// gives the same result. The byte shifted by 24 is cast to long first so that a top bit does
    /// not become a negative int.
    /// </summary>
    public void Get(out long x)
    {
      x = buffer.Dequeue();      
      x += buffer.Dequeue() << 8;      
      x += buffer.Dequeue() << 16;      
      x += (long)buffer.Dequeue() << 24;
      x += (long)buffer.Dequeue() << 32;
      x += (long)buffer.Dequeue() << 40;
      x += (long)buffer.Dequeue() << 48;
      x += (long)buffer.Dequeue() << 56;      
    }

    public long GetLong()
    {
      long typedStream;
      Get(out typedStream);
      return typedStream;
    }

    public long[] GetLong(int length)
    {
      long[] typedStream;
      Get(out typedStream, length);
      return typedStream;
    }

    public void Get(out long[] x, int length)
    {
      // Only whole eight-byte values are read; up to seven trailing bytes stay queued.
      int typedLength = (buffer.Count / 8) < length ? (buffer.Count / 8) : length;

      x = new long[length];
      for (int i = 0; i < typedLength; i++)
      {
        Get(out x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        x[i] = 0L;
      }
    }

    public void Put(long[] x, int length)
    {
      int typedLength = (x.Length < length) ? x.Length : length;

      for (int i = 0; i < typedLength; i++)
      {
        Put(x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        Put(0L);
      }
    }

    public void Put(ushort x)
    {
      buffer.Enqueue((byte)(x & 0xFF));
      buffer.Enqueue((byte)(x >> 8));
    }

    public void Get(out ushort x)
    {
      x = buffer.Dequeue();
      x += (ushort)((buffer.Dequeue()) << 8);
    }

    public ushort GetUShort()
    {
      ushort typedStream;
      Get(out typedStream);
      return typedStream;
    }

    public ushort[] GetUShort(int length)
    {
      ushort[] typedStream;
      Get(out typedStream, length);
      return typedStream;
    }

    public void Get(out ushort[] x, int length)
    {
      int typedLength = (buffer.Count / 2) < length ? (buffer.Count / 2) : length;

      x = new ushort[length];
      for (int i = 0; i < typedLength; i++)
      {
        Get(out x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        x[i] = 0;
      }
    }

    public void Put(ushort[] x, int length)
    {
      int typedLength = (x.Length < length) ? x.Length : length;

      for (int i = 0; i < typedLength; i++)
      {
        Put(x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        Put((ushort)0);
      }
    }

    public void Put(uint x)
    {
      buffer.Enqueue((byte)(x));
      buffer.Enqueue((byte)(x >> 8));
      buffer.Enqueue((byte)(x >> 16));
      buffer.Enqueue((byte)(x >> 24));
    }

    /// <summary>
    /// Each byte is widened to uint before shifting, so a byte of 0x80 or above at the top position
    /// cannot sign-extend.
    /// </summary>
    public void Get(out uint x)
    {
      x = buffer.Dequeue();      
      x += (uint)buffer.Dequeue() << 8;      
      x += (uint)buffer.Dequeue() << 16;      
      x += (uint)buffer.Dequeue() << 24;      
    }

    public uint GetUInt()
    {
      uint typedStream;
      Get(out typedStream);
      return typedStream;
    }

    public uint[] GetUInt(int length)
    {
      uint[] typedStream;
      Get(out typedStream, length);
      return typedStream;
    }

    public void Get(out uint[] x, int length)
    {
      int typedLength = (buffer.Count / 4) < length ? (buffer.Count / 4) : length;

      x = new uint[length];
      for (int i = 0; i < typedLength; i++)
      {
        Get(out x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        x[i] = 0;
      }
    }

    public void Put(uint[] x, int length)
    {
      int typedLength = (x.Length < length) ? x.Length : length;

      for (int i = 0; i < typedLength; i++)
      {
        Put(x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        Put((uint)0);
      }
    }

    public void Put(ulong x)
    {
      buffer.Enqueue((byte)(x));
      buffer.Enqueue((byte)(x >> 8));
      buffer.Enqueue((byte)(x >> 16));
      buffer.Enqueue((byte)(x >> 24));
      buffer.Enqueue((byte)(x >> 32));
      buffer.Enqueue((byte)(x >> 40));
      buffer.Enqueue((byte)(x >> 48));
      buffer.Enqueue((byte)(x >> 56));
    }

    /// <summary>
    /// The first three shifts fit in an int without reaching the sign bit, so widening after the
    /// shift is exact there. The higher bytes are widened first so they are not lost above 32 bits.
    /// </summary>
    public void Get(out ulong x)
    {
      x = buffer.Dequeue();      
      x += (ulong)(buffer.Dequeue() << 8);      
      x += (ulong)(buffer.Dequeue() << 16);      
      x += (ulong)buffer.Dequeue() << 24;
      x += (ulong)buffer.Dequeue() << 32;
      x += (ulong)buffer.Dequeue() << 40;
      x += (ulong)buffer.Dequeue() << 48;
      x += (ulong)buffer.Dequeue() << 56;      
    }

    public ulong GetULong()
    {
      ulong typedStream;
      Get(out typedStream);
      return typedStream;
    }

    public ulong[] GetULong(int length)
    {
      ulong[] typedStream;
      Get(out typedStream, length);
      return typedStream;
    }

    public void Get(out ulong[] x, int length)
    {
      int typedLength = (buffer.Count / 8) < length ? (buffer.Count / 8) : length;

      x = new ulong[length];
      for (int i = 0; i < typedLength; i++)
      {
        Get(out x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        x[i] = 0uL;
      }
    }

    public void Put(ulong[] x, int length)
    {
      int typedLength = (x.Length < length) ? x.Length : length;

      for (int i = 0; i < typedLength; i++)
      {
        Put(x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        Put(0uL);
      }
    }

    /// <summary>
    /// Only the low byte of the char is kept, so characters above 0xFF lose their high byte. One
    /// byte per character, as in a single-byte text field.
    /// </summary>
    public void Put(char x)
    {
      buffer.Enqueue((byte)x);
    }

    public void Get(out char x)
    {
      x = (char)buffer.Dequeue();
    }

    /// <summary>
    /// GetChar is a special case that cannot (due to signature) provide an out
    /// parameter, but will provide a result that can be cast from char.  Please
    /// use it carefully as errors can arise depending on the result.
    /// 
    /// This function is better used if called in this context:
    ///   stream.GetChar((char));
    /// </summary>
    public char GetChar()
    {
      return (char)buffer.Dequeue();
    }

    public char[] GetChar(int length)
    {
      char[] typedStream;
      Get(out typedStream, length);
      return typedStream;
    }

    public void Get(out char[] x, int length)
    {
      int typedLength = (buffer.Count / 1) < length ? (buffer.Count / 1) : length;

      x = new char[length];
      for (int i = 0; i < typedLength; i++)
      {
        Get(out x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        x[i] = '\0';
      }
    }

    public void Put(char[] x, int length)
    {
      int typedLength = (x.Length < length) ? x.Length : length;

      for (int i = 0; i < typedLength; i++)
      {
        Put(x[i]);
      }

      for (int i = typedLength; i < length; i++)
      {
        Put((char)0);
      }
    }

    /// <summary>
    /// Writes every character of s, then pads with zero bytes up to length. A string longer than
    /// length is written in full and is not truncated, so the field grows.
    /// </summary>
    public void Put(string s, int length)
    {
      char pad;

      for (int i = 0; i < s.Length; i++)
        Put(s[i]);

      pad = (char)0;

      for (int i = s.Length; i < length; i++)
        Put(pad);
    }

    /// <summary>
    /// Always takes length bytes from the stream. The text ends at the first zero byte, so padding
    /// and anything after it are dropped. For example, with a length of 6 the bytes 'a' 'b' 0 0 0 0
    /// read back as "ab".
    /// </summary>
    public void Get(out string x, int length)
    {
      char[] ca;
      int i;      

      Get(out ca, length);

      for (i = 0; (i < length) && (ca[i] != 0); i++)
      {
      }

      x = new string(ca, 0, i);
    }

    public string GetString(int length)
    {
      string x;

      Get(out x, length);

      return x;
    }
  }
}
